/*
 * Computes a body mass index held in dependency properties. Setting Height or Weight runs a static
 * change callback, which reads the other value and the current UnitSystem, passes them to
 * CalculateBmi, and stores the result through the Bmi setter, which raises PropertyChanged.
 * UnitSystem has no change callback, so Bmi reflects the unit system in force at the last Height
 * or Weight change.
 */
using System;
using System.Windows;
using PelteDex.Shared;
using System.ComponentModel;

namespace PelteDex.Core
{
    public class BmiCalculator:DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Multiplier applied to pounds divided by inches squared in the imperial branch.
        /// </summary>
        private const double BmiConstant = 703d;

        /// <summary>
        /// Backing value for Bmi, written only through its setter and left at 0 until Height or
        /// Weight changes.
        /// </summary>
        private double _bmi = 0.0;
        public PelteDex.Shared.UnitSystems UnitSystem
        {
            get
            {
                return (UnitSystems)GetValue(UnitSystemProperty);
            }
            set
            {
                SetValue(UnitSystemProperty, value);
            }
        }

        /// <summary>
        /// Defaults to Imperial, so until it is set, Height and Weight are treated as inches and
        /// pounds.
        /// </summary>
        public static readonly DependencyProperty UnitSystemProperty =
         DependencyProperty.Register("UnitSystem", typeof(PelteDex.Shared.UnitSystems),
         typeof(BmiCalculator), new PropertyMetadata(PelteDex.Shared.UnitSystems.Imperial));

        public static readonly DependencyProperty HeightProperty =
             DependencyProperty.Register("Height", typeof(double),
             typeof(BmiCalculator), new PropertyMetadata(0.0, Height_Changed));

        /// <summary>
        /// Height comes from e.NewValue, the value just set, while weight is read from the
        /// instance.
        /// </summary>
        private static void Height_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BmiCalculator calc = (BmiCalculator)d;
            double height = Convert.ToDouble(e.NewValue);
            double result = CalculateBmi(calc.UnitSystem, height, calc.Weight);
            calc.Bmi = result;
        }

        public double Height
        {
            get
            {
                return (double)GetValue(HeightProperty);
            }
            set
            {
                SetValue(HeightProperty, value);
            }
        }

        public static readonly DependencyProperty WeightProperty =
           DependencyProperty.Register("Weight", typeof(double),
           typeof(BmiCalculator), new PropertyMetadata(0.0, Weight_Changed));

        /// <summary>
        /// Mirrors Height_Changed: the new weight comes from e.NewValue and the height from the
        /// instance.
        /// </summary>
        private static void Weight_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BmiCalculator calc = (BmiCalculator)d;
            double weight = Convert.ToDouble(e.NewValue);
            double result = CalculateBmi(calc.UnitSystem, calc.Height, weight);
            calc.Bmi = result;
        }

        public double Weight
        {
            get
            {
                return (double)GetValue(WeightProperty);
            }
            set
            {
                SetValue(WeightProperty, value);
            }
        }

        public double Bmi
        {
            get
            {
                return _bmi;
            }

            set
            {
                _bmi = value;
                OnPropertyChanged("Bmi");
            }
        }

        /// <summary>
        /// Metric: 70 kg and 1.75 m give 70 / 3.0625 ≈ 22.86. Imperial: 150 lb and 65 in give 150 /
        /// 4225 × 703 ≈ 24.96. A zero height divides by zero, giving Infinity, or NaN when weight
        /// is also zero.
        /// </summary>
        private static double CalculateBmi(UnitSystems unitSystem,
            double height, double weight)
        {
            double result = 0;
            switch (unitSystem)
            {
                case UnitSystems.Metric:
                    result = weight / Math.Pow(height, 2);
                    break;
                case UnitSystems.Imperial:
                // Any value other than Metric takes the imperial formula.
                default:
                    result = (weight / Math.Pow(height, 2)) * BmiConstant;
                    break;
            }

            return result;
        }

        public event PropertyChangedEventHandler PropertyChanged; 

        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
