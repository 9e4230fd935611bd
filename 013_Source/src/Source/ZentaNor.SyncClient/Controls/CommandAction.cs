/*
 * A trigger action that forwards a fired trigger to a bound command. When the trigger invokes it,
 * the command runs with either the trigger's own argument or the bound Parameter, chosen by
 * PassOriginalParameter. If no command is bound, nothing happens.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace ZentaNor.SyncClient.Controls
{
    public class CommandAction : TriggerAction<UIElement>
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand),
            typeof(CommandAction), null);

        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register(nameof(Parameter),
            typeof(object), typeof(CommandAction), null);

        public ICommand Command
        {
            set => SetValue(CommandProperty, value);
            get => (ICommand) GetValue(CommandProperty);
        }

        public object Parameter
        {
            set => SetValue(ParameterProperty, value);
            get => GetValue(ParameterProperty);
        }

        /// <summary>
        /// This is a plain CLR property, not a dependency property, so it can be set in markup but
        /// not data-bound.
        /// </summary>
        public bool PassOriginalParameter { get; set; }

        protected override void Invoke(object parameter)
        {
            Command?.Execute(PassOriginalParameter ? parameter : Parameter);
        }
    }
}
