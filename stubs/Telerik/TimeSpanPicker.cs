// Stand-in for Telerik UI for WPF: RadTimeSpanPicker and its components, as a text box that holds a
// TimeSpan written in StringFormat (or in the form its components give).
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public abstract class TimeSpanComponentBase
    {
    }

    public abstract class StepTimeSpanComponentBase : TimeSpanComponentBase
    {
        public decimal Step { get; set; } = 1;
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
    }

    public class DayTimeSpanComponent : StepTimeSpanComponentBase
    {
        public DayTimeSpanComponent() { Maximum = 28; }
    }

    public class HourTimeSpanComponent : StepTimeSpanComponentBase
    {
        public HourTimeSpanComponent() { Maximum = 23; }
    }

    public class MinuteTimeSpanComponent : StepTimeSpanComponentBase
    {
        public MinuteTimeSpanComponent() { Maximum = 59; }
    }

    public class SecondTimeSpanComponent : StepTimeSpanComponentBase
    {
        public SecondTimeSpanComponent() { Maximum = 59; }
    }

    public class RadTimeSpanPicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(TimeSpan?), typeof(RadTimeSpanPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadTimeSpanPicker)d).ShowValue()));

        public TimeSpan? Value
        {
            get { return (TimeSpan?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Collection<TimeSpanComponentBase> TimeSpanComponents { get; } = new Collection<TimeSpanComponentBase>();

        public string StringFormat { get; set; }

        public object TimeSpanWatermarkContent
        {
            get { return ToolTip; }
            set { ToolTip = value; }
        }

        private string Format
        {
            get
            {
                if (!string.IsNullOrEmpty(StringFormat))
                {
                    return StringFormat;
                }
                string format = TimeSpanComponents.OfType<DayTimeSpanComponent>().Any() ? @"d\.hh\:mm" : @"hh\:mm";
                return TimeSpanComponents.OfType<SecondTimeSpanComponent>().Any() ? format + @"\:ss" : format;
            }
        }

        private void ShowValue()
        {
            Text = Value?.ToString(Format, CultureInfo.InvariantCulture);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Text))
            {
                Value = null;
            }
            else if (TimeSpan.TryParseExact(Text.Trim(), Format, CultureInfo.InvariantCulture, out TimeSpan value)
                || TimeSpan.TryParse(Text.Trim(), CultureInfo.InvariantCulture, out value))
            {
                Value = value;
            }
            ShowValue();
            base.OnLostFocus(e);
        }
    }
}
