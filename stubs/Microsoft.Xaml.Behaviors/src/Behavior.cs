// Stands in for Behavior<T> of the Microsoft.Xaml.Behaviors.Wpf package (not served here): it hands
// on to System.Windows.Interactivity (shipped with MvvmLightLibs), whose Interaction.Behaviors
// attaches it in XAML.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior<T> : System.Windows.Interactivity.Behavior<T> where T : DependencyObject
    {
    }
}
