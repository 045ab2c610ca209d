/*
 * Lets behaviors and triggers be declared inside a DataTemplate and attached to an element through
 * the Template attached property. When the property is set, the template is sealed and loaded, and
 * the behaviors and triggers of the InteractivityItems it produces are appended to the element's
 * Interaction collections. Each LoadContent call builds new instances, so every target element
 * gets its own behaviors and triggers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using TriggerBase = System.Windows.Interactivity.TriggerBase;

namespace CyleRix.Utility
{
    public class InteractivityTemplate : DataTemplate
    {

    }

    public class InteractivityItems : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.RegisterAttached("Template", typeof(InteractivityTemplate), typeof(InteractivityItems),
            new PropertyMetadata(null, OnTemplateChanged));

        private List<Behavior> _behaviors;
        private List<TriggerBase> _triggers;

        public static InteractivityTemplate GetTemplate(DependencyObject obj)
        {
            return (InteractivityTemplate)obj.GetValue(TemplateProperty);
        }

        public static void SetTemplate(DependencyObject obj, InteractivityTemplate value)
        {
            obj.SetValue(TemplateProperty, value);
        }

        /// <summary>
        /// Setting null, or replacing the template, removes nothing that was added before. A new
        /// template only appends.
        /// </summary>
        private static void OnTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //[1]透過DataTemplate.LoadContent取得Behaviors/Triggers容器
            var template = (InteractivityTemplate)e.NewValue;
            if (template == null) return;
            template.Seal();
            // The template's root element must be an InteractivityItems, or this cast throws.
            var items = (InteractivityItems)template.LoadContent();

            //[2]把自定義的Behaviors/Triggers容器內容寫入目標UIElement的Behaviors/Triggers
            var behaviors = Interaction.GetBehaviors(d);
            var triggers = Interaction.GetTriggers(d);

            foreach (var behavior in items.Behaviors)
                behaviors.Add(behavior);

            foreach (var trigger in items.Triggers)
                triggers.Add(trigger);
        }

        /// <summary>
        /// Created on first access so that XAML can add triggers to it directly.
        /// </summary>
        public List<TriggerBase> Triggers
        {
            get
            {
                if (_triggers == null)
                {
                    _triggers = new List<TriggerBase>();
                }

                return _triggers;
            }
        }

        public List<Behavior> Behaviors
        {
            get
            {
                if (_behaviors == null)
                {
                    _behaviors = new List<Behavior>();
                }

                return _behaviors;
            }
        }
    }
}
