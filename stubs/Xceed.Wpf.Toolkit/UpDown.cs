/*
 * Stand-in for the Xceed Extended WPF Toolkit's numeric up-down boxes: a text box with up and down
 * buttons (and the arrow keys) that step the nullable Value, kept at or above Minimum. Typed text
 * that parses in the current culture sets Value as it is typed; empty text sets it to null. Value binds
 * two-way by default, and each change raises ValueChanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Up", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Down", Type = typeof(ButtonBase))]
    public abstract class NumericUpDown<T> : Control where T : struct, IComparable<T>
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T?), typeof(NumericUpDown<T>),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        /// <summary>
        /// Minimum defaults to null here, so Value has no lower bound unless one is set. In the
        /// toolkit, IntegerUpDown and DecimalUpDown default Minimum to their type's lowest value
        /// and also have a Maximum, which this stub lacks.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(T?), typeof(NumericUpDown<T>), new PropertyMetadata(null, OnMinimumChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(NumericUpDown<T>));

        private TextBox textBox;
        private bool settingFromText;

        public T? Value
        {
            get { return (T?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public T? Minimum
        {
            get { return (T?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// The subclasses here always step by exactly one. The toolkit's controls step by their
        /// Increment property, which defaults to one.
        /// </summary>
        protected abstract T Step(T value, int direction);

        protected abstract bool TryParse(string text, out T value);

        public override void OnApplyTemplate()
        {
            if (textBox != null)
                textBox.TextChanged -= TextBox_TextChanged;
            base.OnApplyTemplate();

            textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (textBox != null)
            {
                textBox.Text = Format(Value);
                textBox.TextChanged += TextBox_TextChanged;
            }
            ButtonBase up = GetTemplateChild("PART_Up") as ButtonBase;
            if (up != null)
                up.Click += (s, e) => Spin(1);
            ButtonBase down = GetTemplateChild("PART_Down") as ButtonBase;
            if (down != null)
                down.Click += (s, e) => Spin(-1);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                Spin(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
        }

        private void Spin(int direction)
        {
            T start = Value ?? Minimum ?? default(T);
            Value = Value.HasValue ? Step(start, direction) : start;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            T parsed;
            settingFromText = true;
            try
            {
                if (string.IsNullOrWhiteSpace(textBox.Text))
                    Value = null;
                else if (TryParse(textBox.Text.Trim(), out parsed))
                    Value = parsed;
            }
            finally
            {
                settingFromText = false;
            }
        }

        private static string Format(T? value)
        {
            return value.HasValue ? Convert.ToString(value.Value, CultureInfo.CurrentCulture) : string.Empty;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown<T> box = (NumericUpDown<T>)d;
            if (box.textBox != null && !box.settingFromText)
                box.textBox.Text = Format((T?)e.NewValue);
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            NumericUpDown<T> box = (NumericUpDown<T>)d;
            T? value = (T?)baseValue;
            if (!value.HasValue)
                return baseValue;
            if (box.Minimum.HasValue && value.Value.CompareTo(box.Minimum.Value) < 0)
                return box.Minimum.Value;
            return baseValue;
        }

        private static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }
    }

    public class IntegerUpDown : NumericUpDown<int>
    {
        static IntegerUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntegerUpDown), new FrameworkPropertyMetadata(typeof(IntegerUpDown)));
        }

        protected override int Step(int value, int direction)
        {
            return value + direction;
        }

        protected override bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value);
        }
    }

    public class DecimalUpDown : NumericUpDown<decimal>
    {
        static DecimalUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DecimalUpDown), new FrameworkPropertyMetadata(typeof(DecimalUpDown)));
        }

        protected override decimal Step(decimal value, int direction)
        {
            return value + direction;
        }

        protected override bool TryParse(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }
    }
}
