/*
 * A row of five stars for choosing a rating from 0 to 5. Clicking a star sets the rating to that
 * star's number; clicking the star of the current rating sets it back to 0. RatingValue binds two
 * ways by default.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PelteDex.UserControls
{
    public class RatingControl : StackPanel
    {
        public static readonly DependencyProperty RatingValueProperty = DependencyProperty.Register(
            "RatingValue", typeof(int), typeof(RatingControl),
            new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, RatingValue_Changed));

        private const int MaxRating = 5;

        /// <summary>
        /// Gets or sets the rating, from 0 (none) to 5.
        /// </summary>
        public int RatingValue
        {
            get { return (int)GetValue(RatingValueProperty); }
            set { SetValue(RatingValueProperty, value); }
        }

        public RatingControl()
        {
            Orientation = Orientation.Horizontal;
            for (int i = 1; i <= MaxRating; i++)
            {
                ToggleButton star = new ToggleButton { Content = "\u2605", Tag = i, Padding = new Thickness(2, 0, 2, 0) };
                star.Click += (s, e) =>
                {
                    int value = (int)((ToggleButton)s).Tag;
                    RatingValue = value == RatingValue ? 0 : value;
                    UpdateStars();
                };
                Children.Add(star);
            }
        }

        private static void RatingValue_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RatingControl)d).UpdateStars();
        }

        private void UpdateStars()
        {
            foreach (ToggleButton star in Children)
            {
                star.IsChecked = (int)star.Tag <= RatingValue;
            }
        }
    }
}
