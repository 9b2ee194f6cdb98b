/*
 * The main page is exported under "Shell", which App imports as its root visual.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace MEFIntro
{
    [Export("Shell", typeof(UserControl))]
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The imported view model is stored directly as the DataContext, so the getter returns
        /// null if anything else is bound.
        /// </summary>
        [Import]
        public ViewModel ViewModel
        {
            get { return this.DataContext as ViewModel; }
            set { this.DataContext = value; }
        }
    }
}
