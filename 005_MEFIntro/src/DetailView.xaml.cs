/*
 * Detail control that takes a fresh DetailViewModel from the global container and, on first load,
 * copies its incoming DataContext text into the model's Identifier. It then replaces the
 * DataContext with that model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.ComponentModel.Composition;

namespace MEFIntro
{
    public partial class DetailView : UserControl
    {
        public DetailView()
        {
            InitializeComponent();

            // The designer has no container, so an anonymous object with a random Title is bound
            // instead.
            if (DesignerProperties.IsInDesignTool)
            {
                this.DataContext = new { Title = Guid.NewGuid().ToString() };
                return;
            }
            CompositionInitializer.SatisfyImports(this);
            this.Loaded += this._DetailViewLoaded;
        }

        private void _DetailViewLoaded(object sender, RoutedEventArgs e)
        {
            // Unhooking the handler keeps a later Loaded event from overwriting the identifier
            // with the view model itself.
            this.Loaded -= this._DetailViewLoaded;
            if (this.DataContext != null)
                this.ViewModel.Identifier = this.DataContext.ToString();

            this.DataContext = this.ViewModel;
        }

        [Import]
        public DetailViewModel ViewModel { get; set; }
    }
}
