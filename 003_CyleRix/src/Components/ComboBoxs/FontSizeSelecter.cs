/*
 * ComboBox subclass whose only change is taking its default style from its own type; selection
 * handling stays with the base class.
 */
using System.Windows.Controls;

namespace CyleRix.Components.ComboBoxs
{
  public class FontSizeSelecter : ComboBox
  {

    public FontSizeSelecter()
    {
        this.DefaultStyleKey = typeof(FontSizeSelecter);
    }

    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectionChanged(e);
    }
  }
}
