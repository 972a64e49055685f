// Stand-in for Telerik UI for WPF: RadNavigationView (a list of pages beside the page shown) and
// RadBreadcrumb (a menu of nested items whose clicked item becomes the current one).
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows;

namespace Telerik.Windows.Controls
{
    public class RadNavigationViewItem : ListBoxItem
    {
    }

    public class RadNavigationView : ListBox
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(RadNavigationView), new PropertyMetadata(null));

        public static readonly DependencyProperty PaneHeaderProperty = DependencyProperty.Register(
            nameof(PaneHeader), typeof(object), typeof(RadNavigationView), new PropertyMetadata(null));

        public static readonly DependencyProperty PaneFooterProperty = DependencyProperty.Register(
            nameof(PaneFooter), typeof(object), typeof(RadNavigationView), new PropertyMetadata(null));

        public static readonly RoutedEvent PaneOpenedEvent = EventManager.RegisterRoutedEvent(
            nameof(PaneOpened), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadNavigationView));

        public static readonly RoutedEvent PaneClosedEvent = EventManager.RegisterRoutedEvent(
            nameof(PaneClosed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadNavigationView));

        private static readonly ControlTemplate PaneTemplate = CreateTemplate();

        public RadNavigationView()
        {
            Template = PaneTemplate;
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public object PaneHeader
        {
            get { return GetValue(PaneHeaderProperty); }
            set { SetValue(PaneHeaderProperty, value); }
        }

        public object PaneFooter
        {
            get { return GetValue(PaneFooterProperty); }
            set { SetValue(PaneFooterProperty, value); }
        }

        // The pane of this stand-in is always open, so these are never raised.
        public event RoutedEventHandler PaneOpened
        {
            add { AddHandler(PaneOpenedEvent, value); }
            remove { RemoveHandler(PaneOpenedEvent, value); }
        }

        public event RoutedEventHandler PaneClosed
        {
            add { AddHandler(PaneClosedEvent, value); }
            remove { RemoveHandler(PaneClosedEvent, value); }
        }

        private static ControlTemplate CreateTemplate()
        {
            var root = new FrameworkElementFactory(typeof(DockPanel));
            var pane = new FrameworkElementFactory(typeof(DockPanel));
            pane.SetValue(DockPanel.DockProperty, Dock.Left);
            pane.SetValue(FrameworkElement.MinWidthProperty, 160.0);
            pane.AppendChild(Presenter(nameof(PaneHeader), Dock.Top));
            pane.AppendChild(Presenter(nameof(PaneFooter), Dock.Bottom));
            pane.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            root.AppendChild(pane);
            root.AppendChild(Presenter(nameof(Content), Dock.Right));
            return new ControlTemplate(typeof(RadNavigationView)) { VisualTree = root };
        }

        private static FrameworkElementFactory Presenter(string property, Dock dock)
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding(property) { RelativeSource = RelativeSource.TemplatedParent });
            if (dock != Dock.Right)
            {
                presenter.SetValue(DockPanel.DockProperty, dock);
            }
            return presenter;
        }
    }

    public class RadBreadcrumbItem : MenuItem
    {
        public object DropDownHeader { get; set; }

        public override string ToString() => Header?.ToString() ?? string.Empty;
    }

    public class RadBreadcrumb : Menu
    {
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(
            nameof(CurrentItem), typeof(object), typeof(RadBreadcrumb),
            new PropertyMetadata(null, (d, e) => ((RadBreadcrumb)d).RaiseEvent(new RadRoutedEventArgs(CurrentItemChangedEvent, d))));

        public static readonly RoutedEvent CurrentItemChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(CurrentItemChanged), RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadBreadcrumb));

        public RadBreadcrumb()
        {
            // Only a click on a breadcrumb item changes the current item; there is no editable
            // path text box, unlike Telerik.
            AddHandler(MenuItem.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                if (e.OriginalSource is RadBreadcrumbItem item)
                {
                    CurrentItem = item;
                }
            }));
        }

        public object CurrentItem
        {
            get { return GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        /// <summary>The headers from the top item down to the current one, joined by a backslash.</summary>
        public string Path
        {
            // Read-only here; Telerik's breadcrumb also navigates when Path is set.
            get
            {
                var headers = new List<string>();
                for (var item = CurrentItem as RadBreadcrumbItem; item != null; item = item.Parent as RadBreadcrumbItem)
                {
                    headers.Insert(0, item.ToString());
                }
                return string.Join("\\", headers);
            }
        }

        public event RadRoutedEventHandler CurrentItemChanged
        {
            add { AddHandler(CurrentItemChangedEvent, value); }
            remove { RemoveHandler(CurrentItemChangedEvent, value); }
        }
    }
}
