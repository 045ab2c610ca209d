namespace CyleRix.ViewModel
{
    /// <summary>
    /// Keys and focus changes the search box passes to its view model.
    /// </summary>
    public enum SearchBoxKey
    {
        Enter,
        Up,
        Down,
        LostFocus
    }
}
