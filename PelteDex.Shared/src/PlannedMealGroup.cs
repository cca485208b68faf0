/*
 * Groups planned meals under one meal time and raises PropertyChanged when the list or the meal
 * time is replaced. Groups order by the meal time's underlying integer, so sorting a list of
 * groups follows the enum's numeric order.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Galrador;

    public class PlannedMealGroup : INotifyPropertyChanged, IComparable<PlannedMealGroup>
    {
        #region Private variables

        private List<IPlannedMeal> meals;
        private Constants.MealTimes mealTime;

        #endregion

        #region Public properties

        /// <summary>
        /// Only replacing the whole list raises "Meals"; adding to or removing from the existing
        /// list raises nothing.
        /// </summary>
        public List<IPlannedMeal> Meals
        {
            get
            {
                return this.meals;
            }
            set
            {
                this.meals = value;
                this.OnPropertyChanged("Meals");
            }
        }

        public Constants.MealTimes MealTime
        {
            get
            {
                return this.mealTime;
            }
            set
            {
                this.mealTime = value;
                this.OnPropertyChanged("MealTime");
            }
        }

        #endregion
        #region Constructors and Destructors

        public PlannedMealGroup()
        {
            // Starts with an empty list so Meals is not null on a new group.
            this.Meals = new List<IPlannedMeal>();
        }

        public PlannedMealGroup(Constants.MealTimes mealTime)
            : this()
        {
            // Assigns the field directly, so no MealTime change is raised during construction.
            this.mealTime = mealTime;
        }

        public override string ToString()
        {
            return this.MealTime.ToString();
        }

        #endregion
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null invocation.
            var copy = this.PropertyChanged;
            if (copy != null)
            {
                copy(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        public int CompareTo(PlannedMealGroup other)
        {
            if (other == null)
            {
                // A non-null group always sorts after null.
                return 1;
            }

            // For example, a group whose meal time has value 0 sorts before one with value 2.
            return ((int)this.mealTime).CompareTo((int)other.mealTime);
        }

        #endregion
    }
}
