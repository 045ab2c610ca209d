/*
 * Button that shows either a vector path built from an IConType or a DrawingImage picked by
 * ImageType, with an optional title. Anything set before the template exists is kept in fields
 * such as _geometry, _strokeColor, _pathWidth, _imageType and _title. OnApplyTemplate then pushes
 * those values into the template parts, and after that each SetButton call writes to the parts
 * directly. IsHighlight switches the text and path fill between the ButtonHighlight resource brush
 * and the foreground captured when the template was applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CyleRix.Components.CustomerTabControl
{
  /// <summary>
  /// 自訂義PathButton
  /// Path 與 ButtonImage 只能二擇一(XAML上path與image只能存一個)
  /// Path所有顏色控制參考Path部分的註解
  /// Image部分則直接控制圖片內容，並不會被Foregound影響
  /// </summary>
  [TemplatePart(Name = "ButtonPath", Type = typeof(Path))]
  [TemplatePart(Name = "ButtonImage", Type = typeof(Image))]
  [TemplatePart(Name = "ButtonBorder", Type = typeof(Border))]
  [TemplatePart(Name = "ButtonTextBlock", Type = typeof(TextBlock))]
  [TemplatePart(Name = "ButtonHighlight", Type = typeof(SolidColorBrush))]
  [TemplatePart(Name = "DefaultForeground", Type = typeof(SolidColorBrush))]
  public class XSPathButton : Button
  {
    #region Property

    public CornerRadius CornerRadius
    {
      get { return (CornerRadius)GetValue(CornerRadiusProperty); }
      set { SetValue(CornerRadiusProperty, value); }
    }
    /// <summary>
    /// Defaults to a radius of 4 on every corner.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
      DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(XSPathButton), new PropertyMetadata(new CornerRadius(4, 4, 4, 4)));

    #endregion Property

    #region Field

    /// <summary>
    /// 控制按鈕樣式，在Setter中提供
    /// Foreground      //若有設定文字
    /// Fill            //設定路線顏色
    /// Stroke          //設定線條顏色
    /// </summary>
    private Path _path;

    private Image _image;
    private Border _border;
    private TextBlock _textBlock;
    private IConPathCreator _iconCreator;
    private Geometry _geometry;
    private SolidColorBrush _highlightColor;
    private Brush _defaultColor;
    private Brush _strokeColor;
    /// <summary>
    /// Kept even before the template exists so that OnApplyTemplate can replay it.
    /// </summary>
    private bool _isHighlight;
    /// <summary>
    /// Set only at the end of OnApplyTemplate; until then the template-part fields are null.
    /// </summary>
    private bool _isOnApplied;
    /// <summary>
    /// -1 means no width was requested before the template was applied.
    /// </summary>
    private double _pathWidth;
    private string _title;
    private ImageType _imageType;
    /// <summary>
    /// Set only by the ImageType constructor; it makes OnApplyTemplate repeat SetButton(ImageType)
    /// once _image exists.
    /// </summary>
    private bool _isImageButton;

    #endregion Field

    #region Constructor

    public XSPathButton()
    {
      DefaultStyleKey = typeof(XSPathButton);
      _iconCreator = new IConPathCreator();
      _isHighlight = false;
      _isOnApplied = false;
      _pathWidth = -1;
    }

    /// <summary>
    /// At this point SetButton finds no template parts, so it only stores the geometry and stroke
    /// and sets Content; OnApplyTemplate and Path_Loaded apply them later.
    /// </summary>
    public XSPathButton(IConType icon, string title, Brush stroke = null)
    {
      DefaultStyleKey = typeof(XSPathButton);
      _iconCreator = new IConPathCreator();
      _isHighlight = false;
      _isOnApplied = false;
      SetButton(icon, title, stroke);
      _pathWidth = -1;
    }

    /// <summary>
    /// _image is still null here, so this first SetButton call only hides nothing and sets Content;
    /// the stored type and title are applied again in OnApplyTemplate.
    /// </summary>
    public XSPathButton(ImageType imageType, string title)
    {
      DefaultStyleKey = typeof(XSPathButton);
      _isHighlight = false;
      _isOnApplied = false;
      _title = title;
      _imageType = imageType;
      _isImageButton = true;
      SetButton(imageType, title);
    }

    #endregion Constructor

    #region Public Property

    /// <summary>
    /// 按鈕是否Highlight
    /// </summary>
    public bool IsHighlight
    {
      get { return _isHighlight; }
      set
      {
        _isHighlight = value;
        // Before the template is applied, the value is only stored; OnApplyTemplate assigns it
        // again so the brushes are set then.
        if (!_isOnApplied) return;
        // The brush change is queued on the dispatcher rather than made inline, and the lambda
        // uses the captured value, so queued changes apply in the order they were set.
        Dispatcher.InvokeAsync(() =>
        {
          if (value)
          {
            _textBlock.Foreground = _highlightColor;
            _path.Fill = _highlightColor;
          }
          else
          {
            _textBlock.Foreground = _defaultColor;
            _path.Fill = _defaultColor;
          }
        });
      }
    }

    /// <summary>
    /// 設定Path寬度(只適用於非Image類型的Path按鈕)
    /// </summary>
    public double PathWidth
    {
      // Returns the rendered ActualWidth, not the requested width, and -1 before the template
      // exists; e.g. setting 20 before the template is applied still reads back -1.
      get { return _path?.ActualWidth ?? -1; }
      set
      {
        // Before the template exists, the width is held in _pathWidth and applied in
        // OnApplyTemplate.
        if (_path != null) _path.Width = value;
        else _pathWidth = value;
      }
    }

    /// <summary>
    /// Null until the template has been applied.
    /// </summary>
    public Border ButtonBorder => _border;

    public bool IsEditButton
    {
      get { return (bool)GetValue(IsEditButtonProperty); }
      set { SetValue(IsEditButtonProperty, value); }
    }

    /// <summary>
    /// No default is given, so the value is false; this class never reads it.
    /// </summary>
    public static DependencyProperty IsEditButtonProperty =
      DependencyProperty.Register(nameof(IsEditButton), typeof(bool), typeof(XSPathButton));

    public bool IsRegressionButton
    {
      get { return (bool)GetValue(IsRegressionButtonProperty); }
      set { SetValue(IsRegressionButtonProperty, value); }
    }

    public static DependencyProperty IsRegressionButtonProperty =
      DependencyProperty.Register(nameof(IsRegressionButton), typeof(bool), typeof(XSPathButton));
    #endregion Public Property

    #region Override

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // FindResource throws when the key is not found, and the as-cast yields null if the resource
      // is not a SolidColorBrush.
      _highlightColor = FindResource("ButtonHighlight") as SolidColorBrush;
      // Captured at this moment and restored whenever the highlight is cleared; SetForeground is
      // the only other place that changes it.
      _defaultColor = Foreground;
      _path = GetTemplateChild("ButtonPath") as Path;
      _image = GetTemplateChild("ButtonImage") as Image;
      _border = GetTemplateChild("ButtonBorder") as Border;
      _textBlock = GetTemplateChild("ButtonTextBlock") as TextBlock;
      _path.Data = _geometry;
      // Stroke colour is applied once the path is loaded, see Path_Loaded.
      _path.Loaded += Path_Loaded;
      if (_pathWidth != -1)
      {
        _path.Width = _pathWidth;
      }
      // This must be set before IsHighlight is reassigned, or the setter would return early and
      // leave the brushes unset.
      _isOnApplied = true;
      IsHighlight = _isHighlight;
      // Only a button built from an ImageType is switched to an image here, so a button built from
      // an IConType stays in path mode.
      if (_isImageButton)
      {
        SetButton(_imageType, _title);
      }
    }

    /// <summary>
    /// Unsubscribes first so the handler runs only once; a stroke passed to SetButton or the
    /// constructor then overrides both fill and stroke.
    /// </summary>
    private void Path_Loaded(object sender, RoutedEventArgs e)
    {
      _path.Loaded -= Path_Loaded;
      if (_strokeColor != null)
      {
        _path.Fill = _strokeColor;
        _path.Stroke = _strokeColor;
      }
    }

    #endregion Override

    #region Public Method

    public void SetButton(IConType icon, string title, Brush stroke = null)
    {
      // The icon's path markup is parsed into a Geometry every time this is called.
      _geometry = Geometry.Parse(_iconCreator.GetPath(icon));
      _strokeColor = stroke;

      // Once the template exists, the path is updated directly; before that, OnApplyTemplate and
      // Path_Loaded apply the stored _geometry and _strokeColor.
      if (_path != null)
      {
        _path.Data = _geometry;
        if (stroke != null)
        {
          _path.Stroke = stroke;
          _path.Fill = stroke;
        }
      }
      // A null or empty title collapses the text so it takes no space.
      if (_textBlock != null)
        _textBlock.Visibility = string.IsNullOrEmpty(title) ? Visibility.Collapsed : Visibility.Visible;
      Content = title;
      // Hidden, unlike Collapsed, keeps the image's layout space.
      if (_image != null)
        _image.Visibility = Visibility.Hidden;
    }

    public void SetForeground(Brush color)
    {
      // Does nothing until the template is applied; after that it also replaces _defaultColor, so
      // clearing the highlight later restores this brush.
      if (_textBlock == null || _path == null) return;
      Foreground = color;
      _defaultColor = color;
      _textBlock.Foreground = color;
      _path.Fill = color;
    }

    public void SetButton(ImageType imageType, string title)
    {
      if (_path != null)
        _path.Visibility = Visibility.Hidden;
      // Pack-relative URI to the Icon.xaml resource dictionary in the CyleRix assembly; a new
      // dictionary is loaded on each call.
      var source = new Uri("/CyleRix;component/Resource/Icon.xaml", UriKind.RelativeOrAbsolute);
      var rd = new ResourceDictionary() { Source = source };
      if (_textBlock != null)
        _textBlock.Visibility = string.IsNullOrEmpty(title) ? Visibility.Collapsed : Visibility.Visible;
      Content = title;
      // Before the template exists there is no image to set, so only Content and the path
      // visibility are handled.
      if (_image == null) return;
      // Each ImageType value has its own resource key; a value outside the enum leaves Source
      // unchanged.
      switch (imageType)
      {
        case ImageType.ScheduleEnable:
          _image.Source = (DrawingImage)rd["Icon_28_schedule_onDrawingImage"];
          break;
        case ImageType.ScheduleDisable:
          _image.Source = (DrawingImage)rd["Icon_28_schedule_offDrawingImage"];
          break;
        case ImageType.FavorEnable:
          _image.Source = (DrawingImage)rd["Icon_28_star_onDrawingImage"];
          break;
        case ImageType.FavorDisable:
          _image.Source = (DrawingImage)rd["Icon_28_star_offDrawingImage"];
          break;
        case ImageType.PushToPhoneEnable:
          _image.Source = (DrawingImage)rd["Icon_28_bell_onDrawingImage"];
          break;
        case ImageType.PushToPhoneDisable:
          _image.Source = (DrawingImage)rd["Icon_28_bell_offDrawingImage"];
          break;
        case ImageType.EditEnable:
          _image.Source = (DrawingImage)rd["Icon_28_edit_itemDrawingImage"];
          break;
        case ImageType.EditDisable:
          _image.Source = (DrawingImage)rd["Icon_28_edit_itemOffDrawingImage"];
          break;
        case ImageType.Regression:
          _image.Source = (DrawingImage)rd["Icon_28_reportDrawingImage"];
          break;
        case ImageType.ColumnEdit:
          _image.Source = (DrawingImage)rd["Icon_28_columnDrawingImage"];
          break;
        case ImageType.LayoutUpExpandDisable:
          _image.Source = (DrawingImage)rd["Icon_28_layout_up_expand_normalDrawingImage"];
          break;
        case ImageType.LayoutUpExpandEnable:
          _image.Source = (DrawingImage)rd["Icon_28_layout_up_expand_activeDrawingImage"];
          break;
        case ImageType.LayoutDownExpandDisable:
          _image.Source = (DrawingImage)rd["Icon_28_layout_down_expand_normalDrawingImage"];
          break;
        case ImageType.LayoutDownExpandEnable:
          _image.Source = (DrawingImage)rd["Icon_28_layout_down_expand_activeDrawingImage"];
          break;
        case ImageType.LayoutEvenDisable:
          _image.Source = (DrawingImage)rd["Icon_28_layout_even_normalDrawingImage"];
          break;
        case ImageType.LayoutEvenEnable:
          _image.Source = (DrawingImage)rd["Icon_28_layout_even_activeDrawingImage"];
          break;
        case ImageType.PushToPhoneMSN_On:
          _image.Source = (DrawingImage)rd["ICON_28_PushPhoneMSN_On"];
          break;
        case ImageType.PushToPhoneMSN_Off:
          _image.Source = (DrawingImage)rd["Icon_28_PushPhoneMSN_Off"];
          break;
        case ImageType.PushToPhone_On:
          _image.Source = (DrawingImage)rd["ICON_28_PushPhone_On"];
          break;
        case ImageType.PushToPhone_Off:
          _image.Source = (DrawingImage)rd["ICON_28_PushPhone_Off"];
          break;
        case ImageType.PushToMSN_On:
          _image.Source = (DrawingImage)rd["ICON_28_PushMSN_On"];
          break;
        case ImageType.PushToMSN_Off:
          _image.Source = (DrawingImage)rd["ICON_28_PushMSN_Off"];
          break;
      }
    }
    #endregion Public Method
  }
}
