using System.ComponentModel.Composition;

namespace ToDoList.Model
{
    /// <summary>
    /// Names the ToDoList views share.
    /// </summary>
    [Export]
    public class Global
    {
        /// <summary>
        /// The name the to-do list view is exported and navigated to under.
        /// </summary>
        public string ToDoListView
        {
            get { return "ToDoListView"; }
        }
    }
}
