/*
 * Names the three item styles for the search list box.
 */
namespace CyleRix.Components.SearchTextBox
{
  public enum XSSearchListBoxItemStyles
  {
    NormalStyle,
    TextTrimmingStyle,
    CheckBoxStyle
  }
}
