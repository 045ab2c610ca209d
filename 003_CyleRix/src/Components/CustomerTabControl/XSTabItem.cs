/*
 * Tab item whose header foreground is a dependency property switched between two shared static
 * brushes. It starts in the stopped brush, and SetExecutingState toggles between the brushes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.Components.CustomerTabControl
{
  public class XSTabItem : TabItem
  {
    #region Field

    /// <summary>
    /// These static brushes are shared by every tab and must stay declared above
    /// TabHeaderForegroundProperty, because static fields initialize in textual order and the
    /// default metadata reads _stopForeground.
    /// </summary>
    private static SolidColorBrush _executeForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ed843e"));
    private static SolidColorBrush _stopForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1d4ba4"));

    #endregion Field

    #region Constructor

    public XSTabItem()
    {
      DefaultStyleKey = typeof(XSTabItem);
    }

    #endregion Constructor

    #region Override

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
    }

    #endregion Override

    #region Public Method

    public void SetExecutingState(bool isExecuting)
    {
      // true selects the executing brush and false the stopped one; the same brush instances are
      // assigned to every tab.
      TabHeaderForeground = isExecuting ? _executeForeground : _stopForeground;
    }
    #endregion Public Method

    #region Property

    public SolidColorBrush TabHeaderForeground
    {
      get { return (SolidColorBrush)GetValue(TabHeaderForegroundProperty); }
      set { SetValue(TabHeaderForegroundProperty, value); }
    }

    public static readonly DependencyProperty TabHeaderForegroundProperty = DependencyProperty.Register("TabHeaderForeground", typeof(SolidColorBrush), typeof(XSTabItem), new PropertyMetadata(_stopForeground));
    #endregion Property
  }
}
