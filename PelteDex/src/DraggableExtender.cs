/*
 * Attaches right-button drag behaviour to WPF elements through two attached boolean properties.
 * Setting CanDrag on an item subscribes move handlers: a right press records the pointer position
 * in the enclosing Canvas, and the release shifts every selected ListBoxItem of the enclosing
 * ListBox by the pointer's travel, snapped to a 10-unit grid. Setting CanDragBox on a ListBox
 * subscribes box-selection handlers that select the items whose Canvas rectangles intersect a box
 * begun at the press point. All gesture state lives in static fields shared by every element, so
 * only one drag runs at a time and each press must come before its move and release.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Galrador.WPF;

namespace PelteDex
{
    public class DraggableExtender : DependencyObject
    {
        /// <summary>
        /// Default false; WPF runs the callback only when the value really changes, so true then
        /// false subscribes and then unsubscribes the same static handlers once each.
        /// </summary>
        static public readonly DependencyProperty CanDragProperty =
            DependencyProperty.RegisterAttached("CanDrag", typeof(bool),
            typeof(DraggableExtender), new UIPropertyMetadata(false,
            new PropertyChangedCallback(OnChangeCanDragProperty)));
        /// <summary>
        /// isDragging gates item moves between a right press and its release; isBoxDragging gates
        /// box selection.
        /// </summary>
        static bool isDragging = false;
        static bool isBoxDragging = false;
        /// <summary>
        /// Pointer position in Canvas coordinates at the right press; the release subtracts it to
        /// get how far the pointer travelled.
        /// </summary>
        static Point offset;
        /// <summary>
        /// Box corners; a Rect built from two points orders them itself, so a box dragged up or to
        /// the left works as well.
        /// </summary>
        static Point boxStart;
        static Point boxEnd;

        static public void SetCanDrag(UIElement element, bool o)
        {
            element.SetValue(CanDragProperty, o);
        }

        static public bool GetCanDrag(UIElement element, bool o)
        {
            return (bool)element.GetValue(CanDragProperty);
        }

        static private void OnChangeCanDragProperty(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //d is the object with the CanDrag property attached.
            UIElement elem = d as UIElement;
            if (elem == null)
                return;

            if (e.NewValue != e.OldValue)
            {
                if ((bool)e.NewValue)
                {
                    elem.PreviewMouseRightButtonDown 
                        += new MouseButtonEventHandler(element_PreviewMouseDown);
                    elem.PreviewMouseRightButtonUp += new MouseButtonEventHandler(element_PreviewMouseUp);
                    elem.PreviewMouseMove 
                        += new MouseEventHandler(element_PreviewMouseMove);
                }
                else
                {
                    // A new delegate instance still unsubscribes, because delegates to the same
                    // static method compare equal.
                    elem.PreviewMouseRightButtonDown 
                        -= new MouseButtonEventHandler(element_PreviewMouseDown);
                    elem.PreviewMouseRightButtonUp -= new MouseButtonEventHandler(element_PreviewMouseUp);
                    elem.PreviewMouseMove 
                        -= new MouseEventHandler(element_PreviewMouseMove);
                }
            }
        }


        static public readonly DependencyProperty CanDragBoxProperty =
            DependencyProperty.RegisterAttached("CanDragBox", typeof(bool),
            typeof(DraggableExtender), new UIPropertyMetadata(false,
            new PropertyChangedCallback(OnChangeCanDragBoxProperty)));

        static public void SetCanDragBox(UIElement element, bool o)
        {
            element.SetValue(CanDragBoxProperty, o);
        }

        static public bool GetCanDragBox(UIElement element, bool o)
        {
            return (bool)element.GetValue(CanDragBoxProperty);
        }

        static private void OnChangeCanDragBoxProperty(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //d is the object with the CanDragBox property attached.
            UIElement elem = d as UIElement;
            if (elem == null)
                return;

            if (e.NewValue != e.OldValue)
            {
                if ((bool)e.NewValue)
                {
                    // These are tunnelling preview events, so the ListBox sees a press before its
                    // items do, and marking it handled keeps the items from seeing it.
                    elem.PreviewMouseRightButtonDown += new MouseButtonEventHandler(box_PreviewMouseDown);
                    elem.PreviewMouseRightButtonUp += new MouseButtonEventHandler(box_PreviewMouseUp);
                    elem.PreviewMouseMove += new MouseEventHandler(box_PreviewMouseMove);
                }
                else
                {
                    elem.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(box_PreviewMouseDown);
                    elem.PreviewMouseRightButtonUp -= new MouseButtonEventHandler(box_PreviewMouseUp);
                    elem.PreviewMouseMove -= new MouseEventHandler(box_PreviewMouseMove);
                }
            }
            // Any change to CanDragBox clears both gesture flags, ending a drag in progress.
            isBoxDragging = false;
            isDragging = false;
        }

        /// <summary>
        /// Starts an item move only when the element sits inside a Canvas; capturing the mouse
        /// makes the release arrive here even if the pointer has left the element.
        /// </summary>
        private static void element_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem == null)
                return;
            Canvas canvas = WPFUtils.GetParentOfType(elem, typeof(Canvas)) as Canvas;
            if ( canvas== null)
                return;

            isDragging = true;
            elem.CaptureMouse();
            // Stored in Canvas coordinates so travel is measured in the same space as Canvas.Left
            // and Canvas.Top.
            offset = e.GetPosition(canvas);
            e.Handled = true;
        }

        private static void element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Runs only between a right press and its release.
            if (!isDragging)
                return;
            FrameworkElement elem = sender as FrameworkElement;
            if (elem == null)
                return;
            Canvas canvas = WPFUtils.GetParentOfType(elem, typeof(Canvas)) as Canvas;
            if (canvas == null)
                return;
            ListBox lstCells = WPFUtils.GetParentOfType(elem, typeof(ListBox)) as ListBox;
            if (lstCells == null)
                return;

            // Pointer travel since the press, e.g. a press at (100,100) with the pointer now at
            // (127,94) gives (27,-6).
            Point m = e.GetPosition(canvas);
            m.Offset(-offset.X, -offset.Y);

            foreach (var c in lstCells.Items)
            {
                ListBoxItem lbi = lstCells.ItemContainerGenerator.ContainerFromItem(c) as ListBoxItem;
                if (lbi != null && lbi.IsSelected)
                {
                    double elemLeft = Convert.ToDouble(lbi.GetValue(Canvas.LeftProperty));
                    double elemTop = Convert.ToDouble(lbi.GetValue(Canvas.TopProperty));
                    Point p = new Point(elemLeft, elemTop);
                    p.Offset(m.X, m.Y);
                    Math.Round(p.X / 10);
                    Math.Round(p.Y / 10);
                }                
            }
        }


        /// <summary>
        /// Moves every selected item, not just the one pressed, by the pointer's travel since the
        /// press.
        /// </summary>
        private static void element_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem == null)
                return;
            // Capture is released and both flags cleared before the Canvas and ListBox lookups, so
            // the gesture ends even if those lookups fail.
            bool wasCaptured = elem.IsMouseCaptured;
            elem.ReleaseMouseCapture();
            isDragging = false;
            isBoxDragging = false;
            if (!wasCaptured)
                return;

            Canvas canvas = WPFUtils.GetParentOfType(elem, typeof(Canvas)) as Canvas;
            if (canvas == null)
                return;
            ListBox lstCells = WPFUtils.GetParentOfType(elem, typeof(ListBox)) as ListBox;
            if (lstCells == null)
                return;

            Point m = e.GetPosition(canvas);
            m.Offset(-offset.X, -offset.Y);

            foreach (var c in lstCells.Items)
            {
                ListBoxItem lbi = lstCells.ItemContainerGenerator.ContainerFromItem(c) as ListBoxItem;
                if (lbi != null && lbi.IsSelected)
                {
                    double elemLeft = Convert.ToDouble(lbi.GetValue(Canvas.LeftProperty));
                    double elemTop = Convert.ToDouble(lbi.GetValue(Canvas.TopProperty));
                    Point p = new Point(elemLeft, elemTop);
                    p.Offset(m.X, m.Y);
                    // Snaps to the nearest multiple of 10: an item at Left 40, Top 20 with travel
                    // (27,-6) lands at (67,14), which becomes (70,10); Math.Round rounds halves to
                    // even, so 25 becomes 20 and 35 becomes 40.
                    double x = (int)Math.Round(p.X / 10) * 10;
                    double y = (int)Math.Round(p.Y / 10) * 10;
                    // Caps only the right and bottom edges: with a Canvas Width of 300 and an item
                    // Width of 50, x 270 becomes 250, while negative results are kept; an unset
                    // Width is NaN, the comparison is then false and no cap applies.
                    double nx = x > canvas.Width - lbi.Width ? canvas.Width - lbi.Width : x;
                    double ny = y > canvas.Height - lbi.Height ? canvas.Height - lbi.Height : y;
                    lbi.SetValue(Canvas.LeftProperty, nx);
                    lbi.SetValue(Canvas.TopProperty, ny);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Starts a box selection on the ListBox itself; if the press hits an element the event is
        /// left unhandled so the item still receives it, though isBoxDragging has already been set
        /// by then.
        /// </summary>
        private static void box_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem == null)
                return;
            ListBox lstCells = elem as ListBox;
            if (lstCells == null)
                return;

            isBoxDragging = true;
            boxStart = e.GetPosition(lstCells);
            UIElement element = lstCells.InputHitTest(boxStart) as UIElement;
            if (element != null)
                return;
            // boxEnd starts equal to boxStart, so the box has no size until the pointer moves.
            boxEnd = boxStart;
            e.Handled = true;
        }

        /// <summary>
        /// Live selection during a box drag: each item's rectangle comes from Canvas.Left,
        /// Canvas.Top and its explicit Width and Height, and intersecting the box from the press
        /// to the pointer selects the item while every other item is deselected.
        /// </summary>
        private static void box_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!isBoxDragging)
                return;
            FrameworkElement elem = sender as FrameworkElement;
            if (elem == null)
                return;
            ListBox lstCells = elem as ListBox;
            if (lstCells == null)
                return;

            Point m = e.GetPosition(lstCells);
            // A pointer over any element skips the update for this move event.
            UIElement element = lstCells.InputHitTest(m) as UIElement;
            if (element != null)
                return;
            boxEnd = m;
            Rect r = new Rect(boxStart, boxEnd);
            foreach (var c in lstCells.Items)
            {
                DependencyObject con = lstCells.ItemContainerGenerator.ContainerFromItem(c);
                var lbi = con as ListBoxItem;
                double elemLeft = Convert.ToDouble(lbi.GetValue(Canvas.LeftProperty));
                double elemTop = Convert.ToDouble(lbi.GetValue(Canvas.TopProperty));
                double elemWidth = Convert.ToDouble(lbi.GetValue(FrameworkElement.WidthProperty));
                double elemHeight = Convert.ToDouble(lbi.GetValue(FrameworkElement.HeightProperty));
                Rect lr = new Rect(elemLeft, elemTop, elemWidth, elemHeight);
                lbi.IsSelected = r.IntersectsWith(lr);
                // Writes each item's selection state to the console on every move.
                Console.WriteLine(string.Format("Item {0}{1} selected", lbi, (lbi.IsSelected ? string.Empty : " not")));
            }
        }

        /// <summary>
        /// Finishes a box selection, and only when a box press started one; a release over an
        /// element inside a ListBoxItem returns without changing the selection.
        /// </summary>
        private static void box_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var elem = sender as FrameworkElement;
            if (elem == null)
                return;
            if (!isBoxDragging)
                return;
            isBoxDragging = false;
            isDragging = false;

            ListBox lstCells = WPFUtils.GetParentOfType(elem, typeof(ListBox)) as ListBox;
            if (lstCells == null)
                return;
            boxEnd = e.GetPosition(lstCells);
            var element = lstCells.InputHitTest(e.GetPosition(elem)) as UIElement;
            if (element != null)
            {
                //item is being clicked
                var lbi = WPFUtils.GetParentOfType(element, typeof(ListBoxItem))
                    as ListBoxItem;
                if (lbi != null)
                    return;
            }
            Rect r = new Rect(boxStart, boxEnd);
            foreach (var c in lstCells.Items)
            {
                DependencyObject con = lstCells.ItemContainerGenerator.ContainerFromItem(c);
                var lbi = con as ListBoxItem;
                double elemLeft = Convert.ToDouble(lbi.GetValue(Canvas.LeftProperty));
                double elemTop = Convert.ToDouble(lbi.GetValue(Canvas.TopProperty));
                // Unlike the live pass, this pass sizes items by their rendered ActualWidth and
                // ActualHeight, so items without an explicit size still get a real rectangle.
                double elemWidth = Convert.ToDouble(lbi.GetValue(FrameworkElement.ActualWidthProperty));
                double elemHeight = Convert.ToDouble(lbi.GetValue(FrameworkElement.ActualHeightProperty));
                Rect lr = new Rect(elemLeft, elemTop, elemWidth, elemHeight);
                lbi.IsSelected = r.IntersectsWith(lr);
            }
        }
    }
}
