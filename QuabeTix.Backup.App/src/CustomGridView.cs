/*
 * Extends the Telerik RadGridView to show EmptyDataTemplate while the grid has no items. On the
 * first layout pass that finds a Grid inside the template, it adds one ContentPresenter to that
 * Grid and stops listening to layout. From then on, each change to Items toggles the presenter
 * between visible (0 items) and collapsed.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace QuabeTix.Backup.App
{
    public class CustomGridView : RadGridView
    {
        ContentPresenter contentPresenter = new ContentPresenter();

        public CustomGridView()
        {
            this.LayoutUpdated += MyGridView_LayoutUpdated;
        }

        /// <summary>
        /// LayoutUpdated fires many times, and the inner Grid exists only after the template is
        /// applied. Unsubscribing on the first hit keeps the presenter from being added more than
        /// once.
        /// </summary>
        private void MyGridView_LayoutUpdated(object sender, EventArgs e)
        {
            var grid = this.ChildrenOfType<Grid>().FirstOrDefault();
            if (grid != null)
            {
                this.LayoutUpdated -= MyGridView_LayoutUpdated;
                LoadTemplateIntoGridView();
                this.Items.CollectionChanged += Items_CollectionChanged;
                SetVisibility();
            }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetVisibility();
        }

        private void LoadTemplateIntoGridView()
        {
            // Not hit-testable, so clicks pass through the overlay to the grid underneath.
            this.contentPresenter.IsHitTestVisible = false;
            // DataContext is the grid itself, so the template can bind to the grid's own
            // properties.
            this.contentPresenter.DataContext = this;
            // The template is read once here; setting EmptyDataTemplate after this point does not
            // update the presenter.
            this.contentPresenter.ContentTemplate = this.EmptyDataTemplate;
            var grid = this.ChildrenOfType<Grid>().FirstOrDefault();
            // Places the overlay in row 2, spanning two rows and two columns, with a 27-unit top
            // margin.
            this.contentPresenter.SetValue(Grid.RowProperty, 2);
            this.contentPresenter.SetValue(Grid.RowSpanProperty, 2);
            this.contentPresenter.SetValue(Grid.ColumnSpanProperty, 2);
            this.contentPresenter.SetValue(Grid.MarginProperty, new Thickness(0, 27, 0, 0));
            grid.Children.Add(this.contentPresenter);
        }

        private void SetVisibility()
        {
            if (this.Items.Count == 0)
            {
                this.contentPresenter.Visibility = Visibility.Visible;
            }
            else
            {
                this.contentPresenter.Visibility = Visibility.Collapsed;
            }
        }

        

    
        public DataTemplate EmptyDataTemplate { get; set; }
    }
}
