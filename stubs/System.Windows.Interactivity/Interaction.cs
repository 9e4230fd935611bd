// Stand-in for Blend's System.Windows.Interactivity: behaviors and triggers attached to elements through Interaction.
// A behavior added to an element's collection is attached to it (OnAttached) and detached when removed (OnDetaching); a
// trigger passes its invocation on to its actions. The collections are freezables held by their element, so that the
// bindings of their items (an InvokeCommandAction's Command) see the element's DataContext.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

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

        /// <summary>
        /// Attach only records the element and calls OnAttached. Blend throws when the object is
        /// already attached to another element, and it checks that the element suits the T of
        /// Behavior&lt;T&gt;. This stub does neither, so a wrong element fails only on a cast when
        /// AssociatedObject is read.
        /// </summary>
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
        /// <summary>
        /// A plain property in this stub, so it cannot be bound or styled; in Blend, IsEnabled is a
        /// dependency property.
        /// </summary>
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

    public sealed class TriggerActionCollection : AttachedCollection<TriggerAction> { }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        private static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("ShadowActions", typeof(TriggerActionCollection), typeof(TriggerBase));

        protected TriggerBase() => SetValue(ActionsProperty, new TriggerActionCollection());

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        protected override void OnAttached() => Actions.AttachTo(((IAttachedObject)this).AssociatedObject);

        protected override void OnDetaching() => Actions.AttachTo(null);

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.CallInvoke(parameter);
        }
    }

    /// <summary>Objects attached to one element: each item is attached to it while it is in the collection.</summary>
    public class AttachedCollection<T> : FreezableCollection<T> where T : AttachedObject
    {
        private DependencyObject owner;

        public AttachedCollection() => ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;

        internal void AttachTo(DependencyObject newOwner)
        {
            foreach (var item in this) if (owner != null) item.Detach();
            owner = newOwner;
            foreach (var item in this) if (owner != null) item.Attach(owner);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (owner == null) return;
            if (e.OldItems != null) foreach (T item in e.OldItems) item.Detach();
            // An item added twice is attached twice here; Blend's attachable collections throw on
            // a duplicate item.
            if (e.NewItems != null) foreach (T item in e.NewItems) item.Attach(owner);
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    /// <summary>Invokes its actions, with the event's arguments, each time its element raises the event named.</summary>
    public class EventTrigger : TriggerBase
    {
        private Delegate handler;

        public string EventName { get; set; } = "Loaded";

        /// <summary>
        /// Only the associated element's own event is hooked here; Blend's EventTrigger can also
        /// take its source from SourceObject or SourceName.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            var element = ((IAttachedObject)this).AssociatedObject;
            var eventInfo = element.GetType().GetEvent(EventName)
                ?? throw new ArgumentException($"{element.GetType().Name} has no event {EventName}.");
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            eventInfo.AddEventHandler(element, handler);
        }

        protected override void OnDetaching()
        {
            var element = ((IAttachedObject)this).AssociatedObject;
            element.GetType().GetEvent(EventName).RemoveEventHandler(element, handler);
            base.OnDetaching();
        }

        private void OnEvent(object sender, EventArgs eventArgs) => InvokeActions(eventArgs);
    }

    /// <summary>Executes its command with its parameter, where the command can execute.</summary>
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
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
