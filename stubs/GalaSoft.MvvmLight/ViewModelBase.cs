// Stand-in for MVVM Light (GalaSoft.MvvmLight): the view-model base with its property-change helpers, and EventToCommand,
// which runs a view model's command from an element's event with the event's arguments (the login form's web view events).
// The views also import GalaSoft.MvvmLight.Messaging, of which they use no type.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Interactivity;

namespace GalaSoft.MvvmLight
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression) =>
            RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);

        protected bool Set<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue) =>
            Set(((MemberExpression)propertyExpression.Body).Member.Name, ref field, newValue);

        protected bool Set<T>(string propertyName, ref T field, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }
    }

    public abstract class ViewModelBase : ObservableObject { }
}

namespace GalaSoft.MvvmLight.Command
{
    /// <summary>Executes its command when its trigger fires: with its parameter, or with the event's arguments where
    /// PassEventArgsToCommand is set and no parameter is given.</summary>
    public class EventToCommand : InvokeCommandAction
    {
        public bool PassEventArgsToCommand { get; set; }

        protected override void Invoke(object parameter)
        {
            var commandParameter = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
            if (Command != null && Command.CanExecute(commandParameter)) Command.Execute(commandParameter);
        }
    }
}

namespace GalaSoft.MvvmLight.Messaging
{
    internal static class NamespaceOfTheMessenger { }
}
