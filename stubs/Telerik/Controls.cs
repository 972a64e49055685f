// Stand-in for Telerik UI for WPF: buttons, tabs, combo boxes, menus, text boxes, busy indicator and
// layout control, each the WPF control it stands for with the members the app uses.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button
    {
    }

    public class RadToggleButton : ToggleButton
    {
    }

    public class RadToggleSwitchButton : RadToggleButton
    {
    }

    public class RadTabControl : TabControl
    {
    }

    public class RadTabItem : TabItem
    {
    }

    public class RadComboBox : ComboBox
    {
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    public class RadMenu : Menu
    {
    }

    public class RadMenuItem : MenuItem
    {
        public static new readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadMenuItem));

        public new event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }
    }

    public class RadContextMenu : ContextMenu
    {
        // Attached to any element: sets that element's own context menu.
        public static new readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached(
            "ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu),
            new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).ContextMenu = (ContextMenu)e.NewValue));

        public static RadContextMenu GetContextMenu(DependencyObject element) => (RadContextMenu)element.GetValue(ContextMenuProperty);

        public static void SetContextMenu(DependencyObject element, RadContextMenu value) => element.SetValue(ContextMenuProperty, value);
    }

    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            nameof(WatermarkContent), typeof(object), typeof(RadWatermarkTextBox), new PropertyMetadata(null, (d, e) => ((Control)d).ToolTip = e.NewValue));

        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }
    }

    /// <summary>WPF's PasswordBox is sealed, so this hosts one.</summary>
    public class RadPasswordBox : ContentControl
    {
        private readonly PasswordBox passwordBox = new PasswordBox();

        public RadPasswordBox()
        {
            Content = passwordBox;
        }

        public string Password
        {
            get { return passwordBox.Password; }
            set { passwordBox.Password = value; }
        }

        public object WatermarkContent
        {
            get { return passwordBox.ToolTip; }
            set { passwordBox.ToolTip = value; }
        }
    }

    /// <summary>A text box holding a number; Value is null while the text is empty.</summary>
    public class RadNumericUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadNumericUpDown)d).Text = ((double?)e.NewValue)?.ToString()));

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsInteger { get; set; }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (double.TryParse(Text, out double value))
            {
                Value = IsInteger ? System.Math.Round(value) : value;
            }
            else
            {
                Text = Value?.ToString();
            }
            base.OnLostFocus(e);
        }
    }

    /// <summary>Shows BusyContent over its content while IsBusy is true.</summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), new PropertyMetadata(false));

        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register(
            nameof(BusyContent), typeof(object), typeof(RadBusyIndicator), new PropertyMetadata(null));

        private static readonly ControlTemplate BusyTemplate = CreateTemplate();

        public RadBusyIndicator()
        {
            Template = BusyTemplate;
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }

        private static ControlTemplate CreateTemplate()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0xA0, 0xFF, 0xFF, 0xFF)));
            overlay.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(IsBusy))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var busy = new FrameworkElementFactory(typeof(ContentPresenter));
            busy.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(BusyContent)) { RelativeSource = RelativeSource.TemplatedParent });
            busy.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            busy.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            overlay.AppendChild(busy);
            root.AppendChild(overlay);
            return new ControlTemplate(typeof(RadBusyIndicator)) { VisualTree = root };
        }
    }

    public class RadLayoutControl : StackPanel
    {
    }

    public static class ChildrenOfTypeExtensions
    {
        /// <summary>All descendants of the element in the visual tree that are of type T.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T found)
                {
                    yield return found;
                }
                foreach (var descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
