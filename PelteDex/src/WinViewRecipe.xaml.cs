using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Galrador;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.Core;
using PelteDex.Shared;
using PelteDex.Services;

namespace PelteDex {
    /// <summary>
    /// Interaction logic for WinViewRecipe.xaml
    /// </summary>
    public partial class WinViewRecipe : Window {
        /// <summary>
        /// Identifies the Recipe DependencyProperty
        /// </summary>
        public static readonly DependencyProperty RecipeProperty = DependencyProperty.Register("Recipe", 
            typeof(ObservableRecipe), typeof(WinViewRecipe), new UIPropertyMetadata(new ObservableRecipe(), new PropertyChangedCallback(Recipe_Changed)));

        /// <summary>
        /// Identifies the RequiredServings DependencyProperty
        /// </summary>
        public static readonly DependencyProperty RequiredServingsProperty = DependencyProperty.Register("RequiredServings", typeof(double), typeof(WinViewRecipe), new UIPropertyMetadata((double)1));
        /// <summary>
        /// Sets the Title of the window to the recipe name
        /// </summary>
        private static void Recipe_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var w = (WinViewRecipe)d;
            if (e.NewValue is IRecipe) {
                w.Title = ((IRecipe)e.NewValue).Name;
            }
        }

        /// <summary>
        /// Gets/sets the recipe to view
        /// </summary>
        public ObservableRecipe Recipe {
            get { return GetValue(RecipeProperty) as ObservableRecipe; }
            set { SetValue(RecipeProperty, value); }
        }
        /// <summary>
        /// Gets/sets the number of servings the recipe should provide
        /// </summary>
        public double RequiredServings {
            get { return (double)GetValue(WinViewRecipe.RequiredServingsProperty); }
            set { SetValue(WinViewRecipe.RequiredServingsProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the WinViewRecipe class for viewing the specified recipe
        /// </summary>
        public WinViewRecipe(IRecipe recipe)
        {
            this.InitializeComponent();
            this.Recipe = recipe as ObservableRecipe ?? new ObservableRecipe(recipe);
        }

        /// <summary>
        /// Initializes a new instance of the WinViewRecipe class to view the specified recipe with the desired number of servings that should be yielded
        /// </summary>
        public WinViewRecipe(ObservableRecipe recipe, double requiredServings) {
            this.Recipe = recipe;
            this.RequiredServings = requiredServings;
            this.InitializeComponent();
        }
    }
}
