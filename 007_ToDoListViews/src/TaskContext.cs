using System.ServiceModel.DomainServices.Client;

namespace ToDoList.Model
{
    /// <summary>
    /// The ToDoList app's domain context: its tasks, whose adds and edits stay pending until
    /// submitted.
    /// </summary>
    public class TaskContext : DomainContext
    {
        public TaskContext()
            : base(new DomainClient())
        {
            this.Tasks = this.CreateEntitySet<ToDoTask>();
        }

        public EntitySet<ToDoTask> Tasks { get; private set; }
    }

    public class ToDoTask : Entity
    {
        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                this.RaiseDataMemberChanged("Title");
            }
        }
    }
}
