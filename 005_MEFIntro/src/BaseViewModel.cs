/*
 * Base class for view models that raises PropertyChanged by name; derived setters call it after
 * storing a new value.
 */
using System.ComponentModel;

namespace MEFIntro
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        #region INPC Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChange(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
