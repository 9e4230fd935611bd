/*
 * Attached Template property that lets a DataTemplate carry a set of behaviors and triggers. When
 * the property is set, the template is sealed and instantiated. If its root element is an
 * InteractivityItems, every behavior and trigger listed in that root is appended to the target's
 * Interaction collections. Each assignment loads the template again, so every target element gets
 * freshly created instances rather than shared ones.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using TriggerBase = System.Windows.Interactivity.TriggerBase;

namespace ZentaNor.Client.Presentation.Tools
{
    public class InteractivityItems : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.RegisterAttached("Template", typeof(DataTemplate), typeof(InteractivityItems),
            new PropertyMetadata(null, OnTemplateChanged));

        private List<Behavior> _behaviors;
        private List<TriggerBase> _triggers;

        /// <summary>
        /// Created lazily so that template content can fill the list without it being assigned
        /// first.
        /// </summary>
        public List<TriggerBase> Triggers
        {
            get { return _triggers ?? (_triggers = new List<TriggerBase>()); }
        }

        public List<Behavior> Behaviors
        {
            get { return _behaviors ?? (_behaviors = new List<Behavior>()); }
        }

        public static DataTemplate GetTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(TemplateProperty);
        }

        public static void SetTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(TemplateProperty, value);
        }

        private static void OnTemplateChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var dataTemplateValue = e.NewValue as DataTemplate;
            dataTemplateValue?.Seal();
            // A null template, or one whose root is not InteractivityItems, attaches nothing.
            if(!(dataTemplateValue?.LoadContent() is InteractivityItems interactivityItems))
                return;
            // Items are only ever added, so assigning a new template appends to whatever behaviors
            // and triggers are already attached.
            var behaviors = Interaction.GetBehaviors(dependencyObject);
            var triggers = Interaction.GetTriggers(dependencyObject);

            foreach(var behavior in interactivityItems.Behaviors)
                behaviors.Add(behavior);

            foreach(var trigger in interactivityItems.Triggers)
                triggers.Add(trigger);
        }
    }
}
