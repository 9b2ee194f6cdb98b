using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;
using Jounce.Core.Event;
using Jounce.Core.View;
using Silverlight;
using ToDoList.Model;
using ToDoList.Views;
using Xunit;

namespace Tests
{
    public class ToDoListTests
    {
        private readonly List<string> _navigations = new List<string>();
        private readonly AdminView _view;
        private readonly TaskContext _context;

        public ToDoListTests()
        {
            IEventAggregator eventAggregator;
            this._view = Examples.Examples.ComposeAdminView(out eventAggregator);
            eventAggregator.Subscribe<ViewNavigationArgs>(args => this._navigations.Add(args.ViewType));
            this._context = (TaskContext)((DomainDataSource)this._view.FindName("TaskSource")).DomainContext;
        }

        [Fact]
        public void SaveSubmitsPendingEditsThenNavigatesToTheList()
        {
            var task = new ToDoTask { Title = "Water the plants" };
            this._context.Tasks.Add(task);

            var save = Host.Click(this._view, "Save", 1);

            // Save stays disabled and nothing navigates until the dispatcher runs. Only after the
            // submit completes there does Save come back, followed by one navigation to the list
            // view.
            Assert.False(save.IsEnabled);
            Assert.Empty(this._navigations);
            Dispatcher.Run(0);
            Assert.True(save.IsEnabled);
            Assert.Equal(new[] { "ToDoListView" }, this._navigations);
            Assert.Equal(new[] { task }, this._context.DomainClient.Entities);
            Assert.False(this._context.HasChanges);

            // A later edit makes HasChanges true again. Submitting it directly and then clicking
            // Save adds exactly one more navigation.
            task.Title = "Water the roses";
            Assert.True(this._context.HasChanges);
            this._context.SubmitChanges(null, null);
            Dispatcher.Run(0);
            Host.Click(this._view, "Save", 1);
            Assert.Equal(new[] { "ToDoListView", "ToDoListView" }, this._navigations);
        }

        [Fact]
        public void CancelNavigatesToTheListAndLeavesEditsPending()
        {
            this._context.Tasks.Add(new ToDoTask { Title = "Water the plants" });

            Host.Click(this._view, "Cancel", 1);
            Dispatcher.Run(0);

            Assert.Equal(new[] { "ToDoListView" }, this._navigations);
            // Cancel navigates without submitting, so the task stays pending and the client holds
            // no entity.
            Assert.True(this._context.HasChanges);
            Assert.Empty(this._context.DomainClient.Entities);
        }
    }
}
