/*
 * Wraps a WPF Calendar and carries a dictionary of planned meal groups keyed by date for its day
 * templates to read. The SelectedDate property and the inner calendar's selection are kept in step
 * both ways. The inner calendar's SelectedDatesChanged event is passed on to this control's
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PelteDex.Shared;

namespace PelteDex
{
    public partial class MealCalendar : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// The empty default dictionary is one instance shared by every MealCalendar whose Meals
        /// has not been set.
        /// </summary>
        public static readonly DependencyProperty MealsProperty = DependencyProperty.Register(
            "Meals", typeof(Dictionary<DateTime, IEnumerable<PlannedMealGroup>>), typeof(MealCalendar),
            new UIPropertyMetadata(new Dictionary<DateTime, IEnumerable<PlannedMealGroup>>()));

        public Dictionary<DateTime, IEnumerable<PlannedMealGroup>> Meals
        {
            get { return GetValue(MealsProperty) as Dictionary<DateTime, IEnumerable<PlannedMealGroup>>; }
            set { SetValue(MealsProperty, value); }
        }

        /// <summary>
        /// Reuses Calendar's SelectedDate property through AddOwner, with a callback that pushes
        /// each new value into the inner calendar.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = Calendar.SelectedDateProperty.AddOwner(typeof(MealCalendar),
            new FrameworkPropertyMetadata(SelectedDateChanged));

        public DateTime? SelectedDate
        {
            get { return GetValue(SelectedDateProperty) as DateTime?; }
            set { SetValue(SelectedDateProperty, value); }
        }

        private static void SelectedDateChanged(DependencyObject controlInstance, DependencyPropertyChangedEventArgs args)
        {
            MealCalendar mc = controlInstance as MealCalendar;
            // The round trip with the handler in the constructor stops because a dependency
            // property reports no change when it is set to its current value.
            mc.calendar.SelectedDate = args.NewValue as DateTime?;
        }

        /// <summary>
        /// Subscribers receive the inner calendar as the sender, not this control.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectedDatesChanged;

        /// <summary>
        /// Returns the inner calendar's live collection, so changes to it select dates on the inner
        /// calendar directly.
        /// </summary>
        public SelectedDatesCollection SelectedDates
        {
            get { return calendar.SelectedDates; }
        }

        public CalendarSelectionMode SelectionMode
        {
            get { return calendar.SelectionMode; }
            set { calendar.SelectionMode = value; }
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion
        #endregion

        public MealCalendar()
        {
            InitializeComponent();

            this.calendar.SelectedDatesChanged += delegate(object s, SelectionChangedEventArgs e)
            {
                // Copies the inner calendar's selection out before subscribers run, so they read
                // the updated SelectedDate.
                this.SelectedDate = this.calendar.SelectedDate;

                // also invoke subscribers
                if (SelectedDatesChanged != null)
                {
                    SelectedDatesChanged(s, e);
                }
            };
        }
    }
}
