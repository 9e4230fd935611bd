// Stand-in for Blend's System.Windows.Interactivity: behaviors and triggers attached to elements through Interaction.
// A behavior added to an element's collection is attached to it (OnAttached) and detached when removed (OnDetaching); a
// trigger passes its invocation on to its actions.
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }

    public abstract class AttachedObject : Freezable, IAttachedObject
    {
        protected DependencyObject AssociatedObject { get; private set; }

        DependencyObject IAttachedObject.AssociatedObject => AssociatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior : AttachedObject { }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerAction : AttachedObject
    {
        public bool IsEnabled { get; set; } = true;

        internal void CallInvoke(object parameter)
        {
            if (IsEnabled) Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerBase : AttachedObject
    {
        public AttachedCollection<TriggerAction> Actions { get; } = new AttachedCollection<TriggerAction>();

        protected override void OnAttached() => Actions.AttachTo(((IAttachedObject)this).AssociatedObject);

        protected override void OnDetaching() => Actions.AttachTo(null);

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.CallInvoke(parameter);
        }
    }

    /// <summary>Objects attached to one element: each item is attached to it while it is in the collection.</summary>
    public class AttachedCollection<T> : Collection<T> where T : AttachedObject
    {
        private DependencyObject owner;

        internal void AttachTo(DependencyObject newOwner)
        {
            foreach (var item in this) if (owner != null) item.Detach();
            owner = newOwner;
            foreach (var item in this) if (owner != null) item.Attach(owner);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (owner != null) item.Attach(owner);
        }

        protected override void RemoveItem(int index)
        {
            if (owner != null) this[index].Detach();
            base.RemoveItem(index);
        }
    }

    public sealed class BehaviorCollection : AttachedCollection<Behavior> { }

    public sealed class TriggerCollection : AttachedCollection<TriggerBase> { }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj) =>
            (BehaviorCollection)Get(obj, BehaviorsProperty, () => new BehaviorCollection());

        public static TriggerCollection GetTriggers(DependencyObject obj) =>
            (TriggerCollection)Get(obj, TriggersProperty, () => new TriggerCollection());

        private static AttachedCollection<T> Get<T>(DependencyObject obj, DependencyProperty property, Func<AttachedCollection<T>> create)
            where T : AttachedObject
        {
            if (obj.GetValue(property) is AttachedCollection<T> collection) return collection;
            collection = create();
            collection.AttachTo(obj);
            obj.SetValue(property, collection);
            return collection;
        }
    }
}
