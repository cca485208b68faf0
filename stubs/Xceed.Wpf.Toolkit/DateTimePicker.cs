/*
 * Stand-in for the Xceed Extended WPF Toolkit's DateTimePicker: WPF's DatePicker with a nullable Value
 * that follows the picked date (keeping the time of day it had) and binds two-way by default.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(DateTime?), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            DateTime? date = SelectedDate;
            if (!date.HasValue)
                Value = null;
            else if (!Value.HasValue || Value.Value.Date != date.Value.Date)
                Value = date.Value.Date + (Value.HasValue ? Value.Value.TimeOfDay : TimeSpan.Zero);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimePicker picker = (DateTimePicker)d;
            DateTime? value = (DateTime?)e.NewValue;
            DateTime? date = value.HasValue ? value.Value.Date : (DateTime?)null;
            if (picker.SelectedDate != date)
                picker.SelectedDate = date;
        }
    }
}
