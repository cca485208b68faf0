/*
 * Stand-in for the WPF Toolkit's AutoCompleteBox. Typing sets Text and SearchText and opens the
 * drop-down with the items whose text starts with the search text, ignoring case; an empty search
 * text lists every item. Picking an item from the list (click, or Enter after the arrow keys) makes
 * it the SelectedItem and its text the Text; typed text that equals an item's text selects that item,
 * any other text clears the selection. Escape closes the list. Template parts: the TextBox "Text", the
 * Popup "Popup" and the Selector "Selector" that lists the items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    /// <summary>
    /// This stub declares no Populating, Populated, DropDownOpening, DropDownClosing, TextChanged
    /// or SelectionChanged events and has no FilterMode, MinimumPrefixLength or
    /// MinimumPopulateDelay, all of which the toolkit's control has.
    /// </summary>
    [TemplatePart(Name = "Text", Type = typeof(TextBox))]
    [TemplatePart(Name = "Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "Selector", Type = typeof(Selector))]
    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextChanged));

        private static readonly DependencyPropertyKey SearchTextPropertyKey = DependencyProperty.RegisterReadOnly(
            "SearchText", typeof(string), typeof(AutoCompleteBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SearchTextProperty = SearchTextPropertyKey.DependencyProperty;

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(AutoCompleteBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            "IsDropDownOpen", typeof(bool), typeof(AutoCompleteBox), new PropertyMetadata(false, OnIsDropDownOpenChanged));

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            "ItemTemplate", typeof(DataTemplate), typeof(AutoCompleteBox), new PropertyMetadata(null));

        private TextBox textBox;
        private Popup popup;
        private Selector selector;
        private bool updatingText;

        static AutoCompleteBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteBox), new FrameworkPropertyMetadata(typeof(AutoCompleteBox)));
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string SearchText
        {
            get { return (string)GetValue(SearchTextProperty); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (textBox != null)
                textBox.TextChanged -= TextBox_TextChanged;
            if (selector != null)
                selector.PreviewMouseLeftButtonUp -= Selector_MouseUp;
            base.OnApplyTemplate();

            textBox = GetTemplateChild("Text") as TextBox;
            popup = GetTemplateChild("Popup") as Popup;
            selector = GetTemplateChild("Selector") as Selector;
            if (textBox != null)
            {
                textBox.Text = Text ?? string.Empty;
                textBox.TextChanged += TextBox_TextChanged;
            }
            if (popup != null)
            {
                popup.PlacementTarget = this;
                popup.StaysOpen = false;
                popup.IsOpen = IsDropDownOpen;
                popup.Closed += (s, e) => IsDropDownOpen = false;
            }
            if (selector != null)
                selector.PreviewMouseLeftButtonUp += Selector_MouseUp;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (!IsDropDownOpen || selector == null)
                return;

            // Only the arrow keys, Enter and Escape are handled here; the toolkit's control also
            // toggles the drop-down with F4.
            switch (e.Key)
            {
                case Key.Down:
                    selector.SelectedIndex = Math.Min(selector.SelectedIndex + 1, selector.Items.Count - 1);
                    e.Handled = true;
                    break;
                case Key.Up:
                    selector.SelectedIndex = Math.Max(selector.SelectedIndex - 1, -1);
                    e.Handled = true;
                    break;
                case Key.Enter:
                    if (selector.SelectedItem != null)
                    {
                        Choose(selector.SelectedItem);
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    IsDropDownOpen = false;
                    e.Handled = true;
                    break;
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (updatingText)
                return;
            updatingText = true;
            try
            {
                Text = textBox.Text;
            }
            finally
            {
                updatingText = false;
            }
            SetValue(SearchTextPropertyKey, textBox.Text);
            SelectedItem = Items().FirstOrDefault(i => string.Equals(TextOf(i), textBox.Text, StringComparison.CurrentCultureIgnoreCase));
            IsDropDownOpen = textBox.IsKeyboardFocusWithin && textBox.Text.Length > 0 && Matches().Any();
            if (IsDropDownOpen)
                ShowMatches();
        }

        private void Selector_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (selector.SelectedItem != null)
                Choose(selector.SelectedItem);
        }

        private void Choose(object item)
        {
            SelectedItem = item;
            Text = TextOf(item);
            SetValue(SearchTextPropertyKey, Text);
            IsDropDownOpen = false;
            if (textBox != null)
            {
                textBox.Focus();
                textBox.CaretIndex = textBox.Text.Length;
            }
        }

        private IEnumerable<object> Items()
        {
            return ItemsSource == null ? Enumerable.Empty<object>() : ItemsSource.Cast<object>();
        }

        private IEnumerable<object> Matches()
        {
            string search = SearchText ?? string.Empty;
            return Items().Where(i => TextOf(i).StartsWith(search, StringComparison.CurrentCultureIgnoreCase));
        }

        private void ShowMatches()
        {
            if (selector == null)
                return;
            selector.ItemsSource = Matches().ToList();
            selector.SelectedIndex = -1;
        }

        /// <summary>
        /// An item's text is always its ToString in the current culture here; the toolkit's control
        /// can take it from ValueMemberPath or ValueMemberBinding instead.
        /// </summary>
        private static string TextOf(object item)
        {
            return Convert.ToString(item, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            if (box.updatingText || box.textBox == null)
                return;
            box.updatingText = true;
            try
            {
                box.textBox.Text = (string)e.NewValue ?? string.Empty;
            }
            finally
            {
                box.updatingText = false;
            }
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutoCompleteBox box = (AutoCompleteBox)d;
            if ((bool)e.NewValue)
                box.ShowMatches();
            if (box.popup != null)
                box.popup.IsOpen = (bool)e.NewValue;
        }
    }
}
