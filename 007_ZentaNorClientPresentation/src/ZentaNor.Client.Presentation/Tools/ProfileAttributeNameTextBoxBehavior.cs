/*
 * Behavior that rebuilds a TextBlock's inlines into an attribute caption: the name, a red marker
 * run, an optional small read-only mark and a trailing colon. A change to any of its three
 * properties reruns the same static builder. Changes made before attachment return early because
 * no TextBlock is stored yet, so OnAttached calls the builder once itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Media;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.Tools
{
    public class ProfileAttributeNameTextBoxBehavior : Behavior<TextBlock>
    {
        public static readonly DependencyProperty AttributeNameProperty =
            DependencyProperty.Register("AttributeName", typeof(string), typeof(ProfileAttributeNameTextBoxBehavior), new PropertyMetadata(string.Empty, OnAttributeCaptionPropertyChanged));

        public static readonly DependencyProperty IsRequiredProperty =
            DependencyProperty.Register("IsRequired", typeof(bool), typeof(ProfileAttributeNameTextBoxBehavior), new PropertyMetadata(false, OnAttributeCaptionPropertyChanged));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ProfileAttributeNameTextBoxBehavior), new PropertyMetadata(false, OnAttributeCaptionPropertyChanged));

        private TextBlock textBox;

        public string AttributeName
        {
            get { return (string)GetValue(AttributeNameProperty); }
            set { SetValue(AttributeNameProperty, value); }
        }

        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            textBox = AssociatedObject;
            // The event arguments are ignored by the builder, so a default value is enough to
            // force the first build.
            OnAttributeCaptionPropertyChanged(this, default(DependencyPropertyChangedEventArgs));
        }

        private static void OnAttributeCaptionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if(!(sender is ProfileAttributeNameTextBoxBehavior behavior) || behavior.textBox == null)
                return;

            // Clearing first keeps repeated rebuilds from stacking copies of the caption.
            behavior.textBox.Inlines.Clear();

            behavior.textBox.Inlines.Add(new Run(behavior.AttributeName ?? "") { ToolTip = behavior.AttributeName });
            // The space run is always added: for "Size" with IsRequired true and IsReadOnly false
            // the text reads "Size *:" with " *" in red, and "Size :" when IsRequired is false.
            behavior.textBox.Inlines.Add(new Run(" " + (behavior.IsRequired ? "*" : "")) { Foreground = Brushes.Red });

            if(behavior.IsReadOnly && behavior != null)
                behavior.textBox?.Inlines.Add(new Run(" [" + Resources.ReadOnlyAttributeMark + "]") { ToolTip = Resources.ReadOnlyMarkTooltip, FontSize = 9 });

            behavior.textBox.Inlines.Add(new Run(":") { ToolTip = behavior.AttributeName });
        }
    }
}
