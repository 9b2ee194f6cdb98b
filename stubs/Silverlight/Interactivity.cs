// Stand-in for Blend's System.Windows.Interactivity: behaviors attached to an object through
// Interaction.GetBehaviors.
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        internal DependencyObject Associated;

        /// <summary>
        /// Blend throws on attaching to a second object or to one of the wrong type; this stub
        /// checks neither, so a wrong type fails only when AssociatedObject casts.
        /// </summary>
        internal void Attach(DependencyObject dependencyObject)
        {
            this.Associated = dependencyObject;
            this.OnAttached();
        }

        internal void Detach()
        {
            this.OnDetaching();
            this.Associated = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get { return (T)this.Associated; } }
    }

    /// <summary>Adding a behavior attaches it to the owner; removing it detaches it.</summary>
    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            this._owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(this._owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }

    public static class Interaction
    {
        private static readonly ConditionalWeakTable<DependencyObject, BehaviorCollection> Behaviors = new ConditionalWeakTable<DependencyObject, BehaviorCollection>();

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return Behaviors.GetValue(obj, owner => new BehaviorCollection(owner));
        }
    }
}
