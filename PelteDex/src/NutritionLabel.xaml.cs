/*
 * Holds the serving to show and whether the refresh button appears as dependency properties, so
 * hosting screens can set or bind them. The constructor then loads the control's markup.
 */
namespace PelteDex
{
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Win32;
    using PelteDex.Services;
    using PelteDex.Shared;

    /// <summary>
    /// Interaction logic for NutritionLabel.xaml
    /// </summary>
    public partial class NutritionLabel : UserControl
    {
        /// <summary>
        /// The default serving object is a single instance, shared by every label that never sets
        /// its own.
        /// </summary>
        public static readonly DependencyProperty NutritionProperty =
            DependencyProperty.Register("Nutrition", typeof(CommonFoodServing), typeof(NutritionLabel), new PropertyMetadata(new CommonFoodServing()));

        public static readonly DependencyProperty ShowRefreshButtonProperty =
            DependencyProperty.Register("ShowRefreshButton", typeof(bool), typeof(NutritionLabel), new PropertyMetadata(false));

        public CommonFoodServing Nutrition
        {
            // This returns null only when a host explicitly sets the property to null.
            get { return GetValue(NutritionProperty) as CommonFoodServing; }
            set { SetValue(NutritionProperty, value); }
        }

        public bool ShowRefreshButton
        {
            // The cast never meets null, because the property is registered as bool with a false
            // default.
            get { return (bool)GetValue(ShowRefreshButtonProperty); }
            set { SetValue(ShowRefreshButtonProperty, value); }
        }

        public NutritionLabel()
        {
            // This must run before named elements such as expNutrition are touched.
            this.InitializeComponent();
        }
    }
}
