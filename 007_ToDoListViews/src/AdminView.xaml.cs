/*
 * Shows an admin view that is exported into "MainRegion" and navigates back to the to-do list
 * view. One button first submits any pending domain-context changes and then navigates; the other
 * navigates right away.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Jounce.Core.Event;
using Jounce.Core.View;
using Jounce.Framework;
using Jounce.Regions.Core;
using ToDoList.Model;

namespace ToDoList.Views
{
    [ExportAsView(typeof(AdminView))]
    [ExportViewToRegion(typeof(AdminView), "MainRegion")]
    public partial class AdminView : UserControl
    {
        #region Jounce Injected Properties

        /// <summary>
        /// Filled in by MEF composition after construction, so it can't be used inside the
        /// constructor.
        /// </summary>
        [Import]
        public IEventAggregator EventAggregator { get; set; }
        
        #pragma warning disable 649
        [Import]
        public Global Globals { get; set; }
        #pragma warning restore 649

        #endregion // Jounce Injected Properties

        public AdminView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Submits only when there are pending changes; otherwise it navigates straight away.
            if (TaskSource.DomainContext.HasChanges)
            {
                ((Button)sender).IsEnabled = false;
                // The button stays disabled until the submit callback runs, and navigation waits
                // for that callback.
                TaskSource.DomainContext.SubmitChanges(result =>
                {
                    ((Button)sender).IsEnabled = true;
                    EventAggregator.Publish(JounceHelper.AsViewNavigationArgs(Globals.ToDoListView));
                }, null);
            }
            else
            {
                EventAggregator.Publish(JounceHelper.AsViewNavigationArgs(Globals.ToDoListView));
            }
        }

        /// <summary>
        /// Navigates without submitting.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            EventAggregator.Publish(JounceHelper.AsViewNavigationArgs(Globals.ToDoListView));
        }
    }
}
