/*
 * Shows the nutrition label for one food serving. The serving goes to the embedded label control,
 * and the window is titled after the food. The window also registers its own Nutrition dependency
 * property, which defaults to a new CommonFoodNutrient.
 */
using PelteDex.Shared;

namespace PelteDex
{
    public partial class WinNutrition
    {
        public CommonFoodNutrient Nutrition
        {
            get { return GetValue(NutritionProperty) as CommonFoodNutrient; }
            set { SetValue(NutritionProperty, value); }
        }

        public static readonly System.Windows.DependencyProperty NutritionProperty =
            System.Windows.DependencyProperty.Register("Nutrition", typeof(CommonFoodNutrient), typeof(WinNutrition),
            new System.Windows.PropertyMetadata(new CommonFoodNutrient()));

        public WinNutrition()
        {
            InitializeComponent();
        }

        public WinNutrition(CommonFoodServing nutrition)
        {
            InitializeComponent();
            ucNutrition.Nutrition = nutrition;
            // The title comes from the "NutritionTitleFmt" entry of the "Strings" resources,
            // formatted with the food's name, so the serving and its Food must not be null.
            Title = I18nUtils.GetString("Strings", "NutritionTitleFmt", nutrition.Food.Name);
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
