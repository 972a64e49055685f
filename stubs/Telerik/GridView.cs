// Stand-in for Telerik UI for WPF: RadGridView and its columns, on WPF's DataGrid. A hierarchy
// (ChildTableDefinitions with HierarchyChildTemplate) shows as the row details of the selected row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class SelectionChangeEventArgs : RadRoutedEventArgs
    {
        public SelectionChangeEventArgs(RoutedEvent routedEvent, object source, IList<object> removedItems, IList<object> addedItems)
            : base(routedEvent, source)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList<object> AddedItems { get; }
        public IList<object> RemovedItems { get; }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            if (genericHandler is EventHandler<SelectionChangeEventArgs> handler)
            {
                handler(genericTarget, this);
            }
            else
            {
                base.InvokeEventHandler(genericHandler, genericTarget);
            }
        }
    }

    public class PropertyRelation
    {
        public string ParentPropertyName { get; set; }
    }

    public class GridViewTableDefinition
    {
        public PropertyRelation Relation { get; set; }
    }

    public class RadGridView : DataGrid
    {
        public static new readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectionChangeEventArgs>), typeof(RadGridView));

        public RadGridView()
        {
            RowDetailsVisibilityMode = DataGridRowDetailsVisibilityMode.VisibleWhenSelected;
            CanUserAddRows = false;
            CanUserDeleteRows = false;
        }

        public bool ShowGroupPanel { get; set; }

        public ObservableCollection<GridViewTableDefinition> ChildTableDefinitions { get; } = new ObservableCollection<GridViewTableDefinition>();

        public DataTemplate HierarchyChildTemplate
        {
            get { return RowDetailsTemplate; }
            set { RowDetailsTemplate = value; }
        }

        public new event EventHandler<SelectionChangeEventArgs> SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RaiseEvent(new SelectionChangeEventArgs(SelectionChangedEvent, this,
                e.RemovedItems.Cast<object>().ToList(), e.AddedItems.Cast<object>().ToList()));
        }
    }

    /// <summary>A column that shows its CellTemplate, or what the derived column creates.</summary>
    public class GridViewColumn : DataGridTemplateColumn
    {
        public virtual FrameworkElement CreateCellElement(GridViewCell cell, object dataItem) => null;

        public virtual FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem) => CreateCellElement(cell, dataItem);

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return CellTemplate != null ? base.GenerateElement(cell, dataItem) : CreateCellElement(cell as GridViewCell, dataItem);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return CellEditingTemplate != null || CellTemplate != null
                ? base.GenerateEditingElement(cell, dataItem)
                : CreateCellEditElement(cell as GridViewCell, dataItem);
        }
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        private Binding dataMemberBinding;

        public Binding DataMemberBinding
        {
            get { return dataMemberBinding; }
            set
            {
                dataMemberBinding = value;
                SortMemberPath = value?.Path?.Path;
            }
        }

        public string DataFormatString { get; set; }

        /// <summary>The binding to the data member, formatted by DataFormatString when it is set.</summary>
        protected BindingBase CellBinding(BindingMode mode)
        {
            if (DataMemberBinding == null)
            {
                return null;
            }
            return new Binding
            {
                Path = DataMemberBinding.Path,
                Converter = DataMemberBinding.Converter,
                StringFormat = DataFormatString ?? DataMemberBinding.StringFormat,
                Mode = mode
            };
        }

        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0) };
            if (DataMemberBinding != null)
            {
                text.SetBinding(TextBlock.TextProperty, CellBinding(BindingMode.OneWay));
            }
            return text;
        }

        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            var box = new TextBox();
            if (DataMemberBinding != null)
            {
                box.SetBinding(TextBox.TextProperty, CellBinding(BindingMode.TwoWay));
            }
            return box;
        }

        public virtual FrameworkElement CreateFieldFilterEditor() => new TextBox();
    }

    public class GridViewDataColumn : GridViewBoundColumnBase
    {
    }

    public class GridViewCheckBoxColumn : GridViewBoundColumnBase
    {
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            var box = new CheckBox { HorizontalAlignment = HorizontalAlignment.Center };
            if (DataMemberBinding != null)
            {
                box.SetBinding(CheckBox.IsCheckedProperty, new Binding { Path = DataMemberBinding.Path, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            }
            return box;
        }
    }

    public class GridViewImageColumn : GridViewBoundColumnBase
    {
        public double ImageWidth { get; set; } = double.NaN;
        public double ImageHeight { get; set; } = double.NaN;

        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            var image = new Image { Width = ImageWidth, Height = ImageHeight };
            if (DataMemberBinding != null)
            {
                image.SetBinding(Image.SourceProperty, new Binding { Path = DataMemberBinding.Path });
            }
            return image;
        }

        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem) => CreateCellElement(cell, dataItem);
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewCell : DataGridCell
    {
    }
}

namespace Telerik.Windows.Data
{
    /// <summary>The rows a grid shows, with public change notification.</summary>
    public class DataItemCollection : IEnumerable, INotifyCollectionChanged
    {
        private readonly ItemCollection items;

        public DataItemCollection(ItemCollection items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        public object this[int index] => items[index];

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add { ((INotifyCollectionChanged)items).CollectionChanged += value; }
            remove { ((INotifyCollectionChanged)items).CollectionChanged -= value; }
        }

        public IEnumerator GetEnumerator() => ((IEnumerable)items).GetEnumerator();
    }

    public abstract class OperatorValueFilterDescriptorBase
    {
        /// <summary>The filter value that means no filter is set.</summary>
        public static readonly object UnsetValue = new object();
    }
}
