/*
 * Small BMI window: on load it builds a BmiCalculator and restores its unit system, height and
 * weight from the user settings into the calculator and the boxes. Whenever a metric text box
 * changes, it parses height and weight, saves any readable value back to settings and gives them
 * to the calculator (height in metres), whose Bmi the metric tab shows.
 * The selected tab sets the calculator's unit system.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelteDex.Core;
using PelteDex.Properties;
using PelteDex.Shared;

namespace PelteDex
{
    public partial class WinBmi : Window
    {


        public BmiCalculator Converter
        {
            get { return (BmiCalculator)GetValue(ConverterProperty); }
            set { SetValue(ConverterProperty, value); }
        }

        // Using a DependencyProperty as the backing store for converterProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ConverterProperty =
            DependencyProperty.Register("Converter", typeof(BmiCalculator), typeof(WinBmi), new PropertyMetadata());

        public WinBmi()
        {
            this.InitializeComponent();
        }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.Converter = new BmiCalculator();
			// Parsing ignores case but throws if the stored string is not a UnitSystems name.
			this.Converter.UnitSystem = (UnitSystems)Enum.Parse(typeof(UnitSystems),
					Settings.Default.BmiUnitSystem, true);
			this.Converter.Height = Settings.Default.BmiHeight / 100;
			this.Converter.Weight = Settings.Default.BmiWeight;
			this.txtHeightCm.Text = Settings.Default.BmiHeight.ToString();
			this.txtWeightKg.Text = Settings.Default.BmiWeight.ToString();
		}

		private void CloseWindow(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
			this.Close();
		}

		private void CalculateBmi(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
		}

		private void txt_Changed(object sender, TextChangedEventArgs e)
		{
			double height, weight;
			// The tab index is cast straight to UnitSystems, so the tab order in the XAML must
			// match the enum's numeric values.
			UnitSystems unitSystem = (UnitSystems)this.tbcUnitSystem.SelectedIndex;
			this.Converter.UnitSystem = unitSystem;

			switch (unitSystem)
			{
				case UnitSystems.Imperial:
					break;
				case UnitSystems.Metric:
				default:
					// Text that does not parse as a double leaves the stored value as it was;
					// settings are saved on every keystroke.
					if(double.TryParse(this.txtHeightCm.Text, out height))
						Settings.Default.BmiHeight = height;
					if(double.TryParse(this.txtWeightKg.Text, out weight))
						Settings.Default.BmiWeight = weight;

					Settings.Default.Save();
					this.Converter.Height = Settings.Default.BmiHeight / 100;
					this.Converter.Weight = Settings.Default.BmiWeight;
					break;
			}
		}
	}
}
