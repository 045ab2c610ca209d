/*
 * A WPF control that only holds data: an image, a display text, a target URI string and a command
 * taking a string. Each is registered as a dependency property so it can be set from XAML or
 * bound. The image and the command default to null, and the two texts default to an empty string.
 * The class itself attaches no behavior to any of them.
 */
using GalaSoft.MvvmLight.Command;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyleRix.Components
{
    public class HelpIcon : Control
    {
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Dependency property")]
        static HelpIcon()
        {
        }

        private static ImageSource SourceDefaultValue = null;
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(HelpIcon), new PropertyMetadata(SourceDefaultValue));
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Static initializers run in declaration order, so each default field must stay above the
        /// Register call that reads it. Moved below that call, UrlText would default to null
        /// instead of an empty string.
        /// </summary>
        private static string UrlTextDefaultValue = string.Empty;
        public static readonly DependencyProperty UrlTextProperty = DependencyProperty.Register("UrlText", typeof(string), typeof(HelpIcon), new PropertyMetadata(UrlTextDefaultValue));
        public string UrlText
        {
            get { return (string)GetValue(UrlTextProperty); }
            set { SetValue(UrlTextProperty, value); }
        }

        private static string NavigateUriDefaultValue = string.Empty;
        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Register("NavigateUri", typeof(string), typeof(HelpIcon), new PropertyMetadata(NavigateUriDefaultValue));
        public string NavigateUri
        {
            get { return (string)GetValue(NavigateUriProperty); }
            set { SetValue(NavigateUriProperty, value); }
        }

        private static RelayCommand<string> CommandDefaultValue = null;
        /// <summary>
        /// The property type is RelayCommand&lt;string&gt;, so WPF rejects a value of any other
        /// command type when it is set.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(RelayCommand<string>), typeof(HelpIcon), new PropertyMetadata(CommandDefaultValue));
        public RelayCommand<string> Command
        {
            get { return (RelayCommand<string>)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
    }
}
