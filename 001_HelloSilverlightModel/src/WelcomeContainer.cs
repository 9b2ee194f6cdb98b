/*
 * Holds a description for UI binding, read first from a static field so any code can set it
 * globally through SetDescription. Each constructor outside a design tool records itself as the
 * static instance, so only the latest one gets change notifications. In a design tool, DEBUG
 * builds set sample text per instance instead.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace HelloSilverlight.Model
{
    public class WelcomeContainer : INotifyPropertyChanged
    {
        private static string _description;
        private static WelcomeContainer _instance;

        public WelcomeContainer()
        {
            if (DesignerProperties.IsInDesignTool)
            {
                _SetDescriptionInDesigner();
            }
            else
            {
                _instance = this;
            }
        }

        /// <remarks>
        /// We store the data in a static to mimic a global way to set the state from the app/DLL to the UI code.
        /// </remarks>
        public static void SetDescription(string description)
        {
            _description = description;
            // If no instance has been built yet, the value is stored but no notification is
            // raised.
            if (_instance != null)
            {
                _instance.RaisePropertyChange();
            }
        }

        private string _descriptionField;
        public string Description
        {
            // A non-null static value always hides the instance field, so the setter's value shows
            // only while the static is null.
            get { return _description ?? _descriptionField; }
            set { _descriptionField = value; }
        }

        [Conditional("DEBUG")]
        private void _SetDescriptionInDesigner()
        {
            this.Description = "This is designer-friendly data.";
        }

        #region INotifyPropertyChanged Members

        private void RaisePropertyChange()
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Description"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
