/*
 * Main view model: MEF supplies it with a welcome message provider and all "Item" strings. Once
 * those imports are set, it fills WelcomeMessage from the provider. In the designer, the
 * constructor fills sample data instead, because no composition takes place there.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace MEFIntro
{
    [Export]
    public class ViewModel : BaseViewModel, IPartImportsSatisfiedNotification
    {
        public ViewModel()
        {
            // Provide some simple design time view data
            if (DesignerProperties.IsInDesignTool)
            {
                this.Items = new ObservableCollection<string>();
                // One hundred random strings give the designer a populated list.
                for (int i = 0; i < 100; i++)
                {
                    this.Items.Add(Guid.NewGuid().ToString());
                }
                this.WelcomeMessage = "Welcome to the design-time view.";
            }
        }

        [Import]
        public IWelcomeMessageProvider Provider { get; set; }

        private string _welcomeMessage;
        public string WelcomeMessage
        {
            get { return _welcomeMessage; }
            set
            {
                _welcomeMessage = value;
                this.RaisePropertyChange("WelcomeMessage");
            }
        }

        /// <summary>
        /// AllowRecomposition lets exports added later, such as App's batch of "5" to "9", refresh
        /// this collection after the first composition.
        /// </summary>
        [ImportMany("Item", AllowRecomposition = true)]
        public ObservableCollection<string> Items { get; set; }

        /// <summary>
        /// MEF calls this after assigning the imports, so Provider is set before it is used.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.WelcomeMessage = this.Provider.GetWelcomeMessage();
        }
    }
}
