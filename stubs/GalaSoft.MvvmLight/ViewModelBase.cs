// Stand-in for MVVM Light (GalaSoft.MvvmLight): the view-model base with its property-change helpers. The views also import
// GalaSoft.MvvmLight.Command and GalaSoft.MvvmLight.Messaging, of which they use no type.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace GalaSoft.MvvmLight
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// A lambda whose body is not a member access throws InvalidCastException here; MVVM Light
        /// checks for this and throws ArgumentException.
        /// </summary>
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
    internal static class NamespaceOfTheCommands { }
}

namespace GalaSoft.MvvmLight.Messaging
{
    internal static class NamespaceOfTheMessenger { }
}
