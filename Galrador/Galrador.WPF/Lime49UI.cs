/*
 * Supplies two small WPF controls. BindableRun adds a BoundText dependency property whose change
 * callback copies each new value into the inherited Run text, so a binding can drive a run's text.
 * MenuButton is a toggle button whose click opens its attached ContextMenu at the button. Its
 * checked state is bound to whether that menu is open, rather than being flipped by the click
 * itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;


namespace Galrador.UI
{
    public class BindableRun : Run
    {
        public static readonly DependencyProperty BoundTextProperty =
            DependencyProperty.Register("BoundText", typeof(string), typeof(BindableRun), new PropertyMetadata(onBoundTextChanged));
        /// <summary>
        /// Copies one way only: edits made to Text directly do not flow back into BoundText.
        /// </summary>
        private static void onBoundTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Run r = (Run)d;
            r.Text = (string)e.NewValue;
        }

        public string BoundText
        {
            get { return (string)GetValue(BoundTextProperty); }
            set { SetValue(BoundTextProperty, value); }
        }
    }

    public class MenuButton : ToggleButton
    {
        public static readonly DependencyProperty MenuProperty =
            DependencyProperty.Register("Menu", typeof(ContextMenu), typeof(MenuButton), new UIPropertyMetadata(null));
        public static readonly DependencyProperty MenuLocationProperty =
            DependencyProperty.Register("MenuLocation", typeof(PlacementMode), typeof(MenuButton), new UIPropertyMetadata(PlacementMode.Bottom));
        public static readonly DependencyProperty ShowArrowProperty =
            DependencyProperty.Register("ShowArrow", typeof(bool), typeof(MenuButton), new UIPropertyMetadata(true));
        public static readonly DependencyProperty AlwaysShowBorderProperty =
            DependencyProperty.Register("AlwaysShowBorder", typeof(bool), typeof(MenuButton), new UIPropertyMetadata(false));

        public ContextMenu Menu
        {
            get { return (ContextMenu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }

        public PlacementMode MenuLocation
        {
            get { return (PlacementMode)GetValue(MenuLocationProperty); }
            set { SetValue(MenuLocationProperty, value); }
        }

        public bool ShowArrow
        {
            get { return (bool)GetValue(ShowArrowProperty); }
            set { SetValue(ShowArrowProperty, value); }
        }

        public bool AlwaysShowBorder
        {
            get { return (bool)GetValue(AlwaysShowBorderProperty); }
            set { SetValue(AlwaysShowBorderProperty, value); }
        }


        /// <summary>
        /// Binding IsChecked to this button's own Menu.IsOpen keeps the toggle visual in step with
        /// the menu, so it unchecks when the menu closes by any route.
        /// </summary>
        public MenuButton()
        {
            Binding b = new Binding("Menu.IsOpen");
            b.Source = this;
            SetBinding(IsCheckedProperty, b);
        }

        /// <summary>
        /// Replaces the base toggle behaviour without calling it, so clicks never flip IsChecked
        /// themselves; a click with no Menu set does nothing.
        /// </summary>
        protected override void OnClick()
        {
            if (Menu != null)
            {
                // Target and placement are set on every click so the menu follows the current
                // MenuLocation.
                Menu.PlacementTarget = this;
                Menu.Placement = this.MenuLocation;
                Menu.IsOpen = true;
            }
        }
    }
}
