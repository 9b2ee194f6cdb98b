/*
 * Holds the identifier shown by one detail view and notifies on change; the NonShared policy gives
 * every importer its own instance.
 */
using System.ComponentModel.Composition;

namespace MEFIntro
{
    [Export, PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class DetailViewModel : BaseViewModel
    {
        private string _identifier;

        public string Identifier
        {
            get { return _identifier; }
            set 
            { 
                _identifier = value;
                this.RaisePropertyChange("Identifier");
            }
        }
    }
}
