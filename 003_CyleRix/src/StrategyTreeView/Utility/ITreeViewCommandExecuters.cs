namespace CyleRix.StrategyTreeView.Utility
{
    /// <summary>
    /// The jobs of the strategy tree's context menu; TreeViewManage carries them out on the
    /// selected tree items.
    /// </summary>
    public interface ITreeViewCommandExecuters
    {
        void Open();
        void Run();
        void Stop();
        void RunChildren();
        void StopChildren();
        void Schedule();
        void AddOrRemoveStar(bool parameter);
        void BackTest();
        void PushToPhone(bool parameter);
        void Edit();
        void Move();
        void Copy();
        void Delete();
        void Rename();
        void Export();
        void ExportChildren();
        void AddSubdirectory();
        void AddAutoTrade();
        void FontSizeChange(object parameter);
    }
}
