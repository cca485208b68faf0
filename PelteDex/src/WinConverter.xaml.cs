/*
 * Converts a typed quantity into every other volume and weight unit for the chosen ingredient, and
 * converts temperatures between scales. Each TextBox is named after the key it displays: a key-up
 * parses its text, asks MeasurementConverter or TemperatureConverter for a fresh dictionary, and
 * replaces the matching dependency property, which refreshes every box bound by that key. Typing
 * into a box replaces its binding with a local value, so the lost-focus handlers rebuild the
 * binding. Changing the ingredient converts again from the grams box.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using Galrador.UI;
using PelteDex.Shared;

namespace PelteDex {
    /// <summary>
    /// Interaction logic for WinConverter.xaml
    /// </summary>
    public partial class WinConverter : Window {
        public enum TabTypes { Measures, Temperatures }

        /// <summary>
        /// Registered so the XAML indexer bindings such as MeasurementValues[g] refresh whenever a
        /// new dictionary is assigned. The dictionary is replaced on each conversion, never changed
        /// in place.
        /// </summary>
        public static readonly DependencyProperty MeasurementValuesProperty =
            DependencyProperty.Register("MeasurementValues", typeof(Galrador.WPF.ObservableDictionary<string, double>), typeof(WinConverter));

        public static readonly DependencyProperty TemperatureValuesProperty =
            DependencyProperty.Register("TemperatureValues", typeof(Galrador.WPF.ObservableDictionary<TemperatureTypes, double>), typeof(WinConverter));

        /// <summary>
        /// Keys are the TextBox names, so MeasurementConverter.Convert must return keys that match
        /// those names or the boxes stay blank.
        /// </summary>
        public Galrador.WPF.ObservableDictionary<string, double> MeasurementValues {
            get { return GetValue(MeasurementValuesProperty) as Galrador.WPF.ObservableDictionary<string, double>; }
            set { SetValue(MeasurementValuesProperty, value); }
        }
        public Galrador.WPF.ObservableDictionary<TemperatureTypes, double> TemperatureValues {
            get { return GetValue(TemperatureValuesProperty) as Galrador.WPF.ObservableDictionary<TemperatureTypes, double>; }
            set { SetValue(TemperatureValuesProperty, value); }
        }


        /// <summary>
        /// Selecting "Water" raises cbo_SelectionChanged, but the grams box is still empty at that
        /// point, so txt_KeyUp returns without converting.
        /// </summary>
        public WinConverter() {
            InitializeComponent();
            cboIngredient.ItemsSource = MeasurementConverter.IngredientMultipliers;
            cboIngredient.SelectedValue = "Water";
        }

        /// <summary>
        /// Any value other than Measures falls through to the temperatures tab.
        /// </summary>
        public WinConverter(TabTypes tab)
            : this() {
            switch (tab) {
                case TabTypes.Measures:
                    tbcMain.SelectedItem = tabMeasures;
                    break;
                case TabTypes.Temperatures:
                default:
                    tbcMain.SelectedItem = tabTemps;
                    break;
            }
        }

        /// <summary>
        /// The box is focused before its text is set. Setting Text removes that box's binding, and
        /// moving focus away later runs txt_LostFocus, which binds it again. amount.ToString() uses
        /// the current culture, the same culture txt_KeyUp parses with. The ingredient is chosen
        /// before the conversion, so the amount is converted for that ingredient.
        /// </summary>
        public WinConverter(double amount, string ingredient, MeasurementConverter.Unit unit)
            : this() {

            // A null match keeps the default "Water" selection.
            string key = MeasurementConverter.ClosestIngredient(ingredient);
            if (key != null) {
                cboIngredient.SelectedValue = key;
            }

            TextBox control = GetControlForUnit(unit);
            if (control != null) {
                control.Focus();
                control.Text = amount.ToString();
                txt_KeyUp(control, null);
            }
        }

        /// <summary>
        /// Works like the amount/unit constructor, but the unit comes from the ingredient's
        /// measurement text. When that measurement is not supported, no box is filled and only the
        /// ingredient is selected.
        /// </summary>
        public WinConverter(IIngredient ingredient)
            : this() {

            string key = MeasurementConverter.ClosestIngredient(ingredient.Name);
            if (key != null) {
                cboIngredient.SelectedValue = key;
            }

            MeasurementConverter.Unit? unit = MeasurementConverter.GetSupportedMeasurement(ingredient.Measurement);
            if (unit != null) {
                TextBox control = GetControlForUnit(unit.Value);
                if (control != null) {
                    control.Focus();
                    control.Text = ingredient.Quantity.ToString();
                    txt_KeyUp(control, null);
                }
            }
        }

        /// <summary>
        /// Maps a unit to the box that shows it. Units without a case return null, and callers then
        /// skip filling a box. Volume units with separate metric and imperial boxes map to
        /// different controls, for example Mcup to mcup and CupDry to cup.
        /// </summary>
        private TextBox GetControlForUnit(MeasurementConverter.Unit unit) {
            TextBox control = null;

            switch (unit) {
                case MeasurementConverter.Unit.Teaspoon:
                    control = mtsp;
                    break;
                case MeasurementConverter.Unit.Tablespoon:
                    control = mtbsp;
                    break;
                case MeasurementConverter.Unit.Mcup:
                    control = mcup;
                    break;
                case MeasurementConverter.Unit.Milliliter:
                    control = ml;
                    break;
                case MeasurementConverter.Unit.Liter:
                    control = l;
                    break;
                case MeasurementConverter.Unit.Pint:
                    control = pint;
                    break;
                case MeasurementConverter.Unit.Quart:
                    control = quart;
                    break;
                case MeasurementConverter.Unit.FluidOunce:
                    control = floz;
                    break;
                case MeasurementConverter.Unit.Gram:
                    control = g;
                    break;
                case MeasurementConverter.Unit.Kilogram:
                    control = kg;
                    break;
                case MeasurementConverter.Unit.TeaspoonDry:
                    control = tsp;
                    break;
                case MeasurementConverter.Unit.TablespoonDry:
                    control = tbsp;
                    break;
                case MeasurementConverter.Unit.CupDry:
                    control = cup;
                    break;
                case MeasurementConverter.Unit.Pound:
                    control = lb;
                    break;
                case MeasurementConverter.Unit.Ounce:
                    control = oz;
                    break;
            }

            return control;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
        }

        private void cbo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Converts again from the grams box's current text, which is rounded to three decimals
            // by the binding format, so the weight stays fixed and the other values change for the
            // new ingredient. If grams is empty, nothing happens.
            txt_KeyUp(g, null); // use gram textbox arbitrarily
        }

        /// <summary>
        /// Tests the text as it would be after the keystroke and rejects the keystroke when that
        /// text would not parse. For example, "12" plus "a" gives "12a", which fails, so the
        /// character is dropped.
        /// </summary>
        private void txt_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            TextBox txt = sender as TextBox;
            string value = txt.Text + e.Text;
            double d;

            // only allow numbers and recognized punctuation
            if (!Double.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out d)) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shared by every measurement box, and also called directly with a null KeyEventArgs,
        /// which this method never reads. An empty box returns early and leaves the other values as
        /// they are.
        /// </summary>
        private void txt_KeyUp(object sender, KeyEventArgs e) {
            TextBox txt = sender as TextBox;
            if (txt.Text.Length == 0) {
                return;
            }

            double value = 0;
            try {
                if (!Double.TryParse(txt.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value)) {
                    // Thrown only to reach the catch below, so a parse failure and a conversion
                    // failure both end in the same localized alert.
                    throw new PelteDexException(I18nUtils.GetString("Errors", "MustBeNumberFmt", I18nUtils.GetString("Strings", "Quantity")));
                }

                // The box's name identifies its unit by the unit's own name (tsp is the imperial
                // teaspoon, mtsp the metric one). A name that does not resolve leaves
                // MeasurementValues unchanged.
                MeasurementConverter.Unit parsed;
                MeasurementConverter.Unit? unit = Enum.TryParse(txt.Name, true, out parsed) ? parsed : (MeasurementConverter.Unit?)null;
                if (unit != null) {
                    // A null ingredient selection is passed on as an empty string.
                    var result = new Galrador.WPF.ObservableDictionary<string, double>(
                        MeasurementConverter.Convert(value, (cboIngredient.SelectedValue ?? String.Empty).ToString(), unit.Value)
                    );
                    MeasurementValues = result;
                }
            }
            catch (Exception ex) {
                DialogBox.ShowAlert(this, ex, I18nUtils.GetString("Errors", "Error"));
            }
        }

        /// <summary>
        /// Same flow as txt_KeyUp, but the box name must be a TemperatureTypes member name, matched
        /// without regard to case. An unknown name makes Enum.Parse throw, and the catch shows that
        /// error as an alert.
        /// </summary>
        private void txtTemperature_KeyUp(object sender, KeyEventArgs e) {
            TextBox txt = sender as TextBox;
            if (txt.Text.Length == 0) {
                return;
            }

            double value = 0;
            try {
                if (!Double.TryParse(txt.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value)) {
                    throw new PelteDexException(I18nUtils.GetString("Errors", "MustBeNumberFmt", I18nUtils.GetString("Strings", "Quantity")));
                }

                TemperatureTypes temp = (TemperatureTypes)Enum.Parse(typeof(TemperatureTypes), txt.Name, true);
                var result = new Galrador.WPF.ObservableDictionary<TemperatureTypes, double>(
                    TemperatureConverter.Convert(value, temp)
                );
                TemperatureValues = result;
            }
            catch (Exception ex) {
                DialogBox.ShowAlert(this, ex, I18nUtils.GetString("Errors", "Error"));
            }
        }

        private void txtTemperature_LostFocus(object sender, RoutedEventArgs e) {
            TextBox txt = sender as TextBox;

            // NOTE: this is a workaround to updating the TextBox.Text once the TextBox is
            // performing value conversion (i.e. once TextBox has focus TemperatureValues[COMPONENT].TO_STRING()
            // and once out of focus TemperatureValues[COMPONENT]
            var binding = new Binding(String.Format("TemperatureValues[{0}]", txt.Name));
            binding.Mode = BindingMode.OneWay;
            // "0.###" shows up to three decimals and trims trailing zeros, matching the XAML
            // bindings. For example, 212.5 is shown as "212.5".
            binding.StringFormat = "0.###";
            txt.SetBinding(TextBox.TextProperty, binding);
        }

        private void txt_GotFocus(object sender, KeyboardFocusChangedEventArgs e) {
            TextBox txt = sender as TextBox;
            // Selecting everything on focus means the next keystroke replaces the old value
            // instead of being appended to it.
            txt.SelectAll();
        }

        /// <summary>
        /// Restores the OneWay binding that the user's typing replaced, so this box updates again
        /// when another box is converted.
        /// </summary>
        private void txt_LostFocus(object sender, RoutedEventArgs e) {
            TextBox txt = sender as TextBox;

            // NOTE: this is a workaround to updating the TextBox.Text once the TextBox is
            // performing value conversion (i.e. once TextBox has focus MeasurementValues[COMPONENT].TO_STRING()
            // and once out of focus MeasurementValues[COMPONENT]
            var binding = new Binding(String.Format("MeasurementValues[{0}]", txt.Name));
            binding.Mode = BindingMode.OneWay;
            binding.StringFormat = "0.###";
            txt.SetBinding(TextBox.TextProperty, binding);
        }
    }
}
