// Stand-in for Telerik UI for WPF: file dialog and explorer, pie chart, data form field, drag and drop
// switch and the list helper the app calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>WPF's open file dialog, with the members the app sets and reads.</summary>
    public class RadOpenFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

        public ContentControl Owner { get; set; }

        public bool Multiselect
        {
            get { return dialog.Multiselect; }
            set { dialog.Multiselect = value; }
        }

        public string InitialDirectory
        {
            get { return dialog.InitialDirectory; }
            set { dialog.InitialDirectory = value; }
        }

        public bool RestoreDirectory
        {
            get { return dialog.RestoreDirectory; }
            set { dialog.RestoreDirectory = value; }
        }

        public bool? DialogResult { get; private set; }

        public IEnumerable<string> FileNames => dialog.FileNames;

        public IEnumerable<string> SafeFileNames => dialog.SafeFileNames;

        public bool? ShowDialog()
        {
            var owner = Owner as Window ?? (Owner != null ? Window.GetWindow(Owner) : null);
            DialogResult = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
            return DialogResult;
        }
    }

    /// <summary>Stand-in for RadPieChart: shows its series; slices are not drawn.</summary>
    public class RadPieChart : ContentControl
    {
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    /// <summary>Stand-in for PieSeries: lists its data points.</summary>
    public class PieSeries : ItemsControl
    {
    }
}

namespace Telerik.Windows.Controls.FileDialogs
{
    /// <summary>
    /// Lists the folders and files of one folder (the user's own at first); a double click opens a
    /// folder, "..", its parent. The selected entries are SelectedFileNames.
    /// </summary>
    public class ExplorerControl : ListBox
    {
        private const string Up = "..";

        public ExplorerControl()
        {
            SelectionMode = SelectionMode.Extended;
            Show(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        }

        public string CurrentDirectory { get; private set; }

        public IEnumerable<string> SelectedFileNames =>
            SelectedItems.Cast<ListBoxItem>().Select(item => (string)item.Tag).Where(path => path != null).ToList();

        private void Show(string directory)
        {
            CurrentDirectory = directory;
            Items.Clear();
            if (Directory.GetParent(directory) != null)
            {
                Items.Add(new ListBoxItem { Content = Up });
            }
            try
            {
                foreach (var entry in new DirectoryInfo(directory).EnumerateFileSystemInfos().OrderBy(e => !(e is DirectoryInfo)).ThenBy(e => e.Name))
                {
                    Items.Add(new ListBoxItem { Content = entry is DirectoryInfo ? entry.Name + Path.DirectorySeparatorChar : entry.Name, Tag = entry.FullName });
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (SelectedItem is ListBoxItem item)
            {
                if (item.Tag == null)
                {
                    Show(Directory.GetParent(CurrentDirectory).FullName);
                }
                else if (Directory.Exists((string)item.Tag))
                {
                    Show((string)item.Tag);
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>A label beside a text box bound to DataMemberBinding.</summary>
    public class DataFormDataField : ContentControl
    {
        private readonly TextBlock label = new TextBlock { Margin = new Thickness(0, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBox editor = new TextBox { MinWidth = 80 };
        private Binding dataMemberBinding;

        public DataFormDataField()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(label);
            panel.Children.Add(editor);
            Content = panel;
        }

        public object Label
        {
            get { return label.Text; }
            set { label.Text = value?.ToString(); }
        }

        public Binding DataMemberBinding
        {
            get { return dataMemberBinding; }
            set
            {
                dataMemberBinding = value;
                editor.SetBinding(TextBox.TextProperty, value);
            }
        }
    }
}

namespace Telerik.Windows.Controls.DragDrop
{
    public static class RadDragAndDropManager
    {
        /// <summary>WPF's own drag and drop is always on; the switch is kept.</summary>
        public static bool EnableNativeDrag { get; set; }
    }
}

namespace Telerik.Windows.Controls.Map
{
    public static class IListExtensions
    {
        public static void RemoveAll(this IList list)
        {
            list.Clear();
        }
    }
}
