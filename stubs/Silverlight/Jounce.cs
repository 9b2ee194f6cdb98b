// Stand-in for Jounce, the MVVM framework that hosts the ToDoList views: its event aggregator, the
// view export attributes and navigation arguments. No region manager.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Jounce.Core.Event;
using Jounce.Core.View;

namespace Jounce.Core.Event
{
    public interface IEventAggregator
    {
        void Publish<TEvent>(TEvent sampleEvent);

        void Subscribe<TEvent>(Action<TEvent> subscriber);
    }

    /// <summary>Publish delivers a message to every subscriber of its type.</summary>
    [Export(typeof(IEventAggregator))]
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, List<Delegate>> _subscribers = new Dictionary<Type, List<Delegate>>();

        public void Publish<TEvent>(TEvent sampleEvent)
        {
            List<Delegate> subscribers;
            if (this._subscribers.TryGetValue(typeof(TEvent), out subscribers))
            {
                foreach (Action<TEvent> subscriber in subscribers.ToList())
                {
                    subscriber(sampleEvent);
                }
            }
        }

        public void Subscribe<TEvent>(Action<TEvent> subscriber)
        {
            List<Delegate> subscribers;
            if (!this._subscribers.TryGetValue(typeof(TEvent), out subscribers))
            {
                this._subscribers[typeof(TEvent)] = subscribers = new List<Delegate>();
            }
            subscribers.Add(subscriber);
        }
    }
}

namespace Jounce.Core.View
{
    /// <summary>Exports the view as a UserControl under its type's name.</summary>
    public class ExportAsViewAttribute : ExportAttribute
    {
        public ExportAsViewAttribute(Type viewType) : base(viewType.Name, typeof(UserControl))
        {
        }
    }

    public class ViewNavigationArgs : EventArgs
    {
        public ViewNavigationArgs(string viewType)
        {
            this.ViewType = viewType;
        }

        public string ViewType { get; private set; }
    }
}

namespace Jounce.Regions.Core
{
    /// <summary>Exports the view as a UserControl under the name of the region that shows it.</summary>
    public class ExportViewToRegionAttribute : ExportAttribute
    {
        public ExportViewToRegionAttribute(Type viewType, string targetRegion) : base(targetRegion, typeof(UserControl))
        {
        }
    }
}

namespace Jounce.Framework
{
    public static class JounceHelper
    {
        public static ViewNavigationArgs AsViewNavigationArgs(this string viewType)
        {
            return new ViewNavigationArgs(viewType);
        }
    }
}
