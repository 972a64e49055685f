using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Represents a Timespan picker grid view column
    /// </summary>
    public class TimeSpanPickerColumn : GridViewDataColumn
    {
        public TimeSpanPickerColumn()
        {
        }

        /// <summary>
        /// Creates cell edit element for all GridViewDataColumns.
        /// </summary>
        /// <returns>The created editor element.</returns>
        /// <remarks>The 'cell' input parameter can be cast to GridViewCell to provide additional information about the data context, style, etc.</remarks>
        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            // Editor offers hour, minute and second parts, each stepping by one unit.
            RadTimeSpanPicker timeSpanPicker = new RadTimeSpanPicker();
            timeSpanPicker.TimeSpanComponents.Add(new HourTimeSpanComponent
            {
                Step = 1,
                
            });
            timeSpanPicker.TimeSpanComponents.Add(new MinuteTimeSpanComponent
            {
                Step = 1
            });
            timeSpanPicker.TimeSpanComponents.Add(new SecondTimeSpanComponent
            {
                Step = 1,
                
            });

            // Binds to the same property path as the column's DataMemberBinding; without a
            // DataMemberBinding this fails.
            var binding = new Binding(this.DataMemberBinding.Path.Path);
            binding.Mode = BindingMode.TwoWay;
            timeSpanPicker.SetBinding(RadTimeSpanPicker.ValueProperty, binding);

            return timeSpanPicker;
        }

        /// <summary>
        /// Creates a filter editor for a data column.
        /// </summary>
        /// <returns></returns>
        public override FrameworkElement CreateFieldFilterEditor()
        {
            // Filter editor uses the same hour/minute/second components as the cell editor so both
            // behave alike.
            RadTimeSpanPicker timeSpanPicker = new RadTimeSpanPicker();
            timeSpanPicker.TimeSpanComponents.Add(new HourTimeSpanComponent
            {
                Step = 1
            });
            timeSpanPicker.TimeSpanComponents.Add(new MinuteTimeSpanComponent
            {
                Step = 1
            });
            timeSpanPicker.TimeSpanComponents.Add(new SecondTimeSpanComponent
            {
                Step = 1
            });
            
            // "Value" is the filter descriptor's value, not the data item.
            var binding = new Binding("Value");
            binding.Mode = BindingMode.TwoWay;
            binding.FallbackValue = null; //This is to handle current DP limitations. Setting to null because we cannot distinguish between setting the widget to null and not setting it at any moment.
            // Maps between the filter's unset marker and the picker's null so a cleared picker
            // means no filter.
            binding.Converter = new TimeSpanFilterEditorConverter();
            timeSpanPicker.SetBinding(RadTimeSpanPicker.ValueProperty, binding);
            return timeSpanPicker;
        }

        /// <summary>
        /// Small convertor useful for handling cases in which FieldFilter is open while the underlying filter on the proerty has been updated.
        /// The widget in the flyout uses the converter form UnsetValue to null.
        /// </summary>
        private class TimeSpanFilterEditorConverter : IValueConverter
        {
            /// <summary>
            /// Maps UnsetValue to null for the picker; other values pass through unchanged.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // When the Value property is set to UnsetValue this indicates that no filter is set for this field.
                // Widget must have a clear value in such cases, however, so convert back setting Value to null.
                if (Object.Equals(value, OperatorValueFilterDescriptorBase.UnsetValue))
                {
                    // Current Field Filter does not support the value being unset.
                    return null;
                }

                return value;
            }

            /// <summary>
            /// The reverse mapping: null becomes UnsetValue, everything else passes through.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // When the Value property of the Widget is null this indicates Widget is empty.
                // We need to send UnsetValue to Field Filter as the Value property might be of numeric type,
                // hence it is not Nullable. Setting UnsetValue indicates that no filter is set for this field.
                if (value == null)
                {
                    return OperatorValueFilterDescriptorBase.UnsetValue;
                }

                return value;
            }
        }
    }
}
