/*
 * Groups the meals planned for one meal time and tells bound listeners when either the meal list
 * or the meal time is replaced.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace PelteDex.Core
{
  
  public class PlannedMealGroup : INotifyPropertyChanged
  {

    #region Variables

    private List<PlannedMeal> meals;
    private Constants.MealTimes mealTime;

    #endregion // Variables

    #region Properties

    public List<PlannedMeal> Meals
    {
      get { return meals; }
      set
      {
        // Only replacing the list raises Meals; adding to or removing from the existing List does
        // not notify.
        meals = value;
        OnPropertyChanged("Meals");
      }
    }

    public Constants.MealTimes MealTime
    {
      get { return mealTime; }
      set
      {
        mealTime = value;
        OnPropertyChanged("MealTime");
      }
    }

    #endregion // Properties

    #region Constructor

    public PlannedMealGroup()
    {
      Meals = new List<PlannedMeal>();
    }

    public PlannedMealGroup(Constants.MealTimes mealTime) : this()
    {
      // Sets the field directly, so no MealTime change is raised during construction.
      this.mealTime = mealTime;
    }

    #endregion // Constructor

    #region Methods

    public override string ToString()
    {
      return MealTime.ToString();
    }

    #endregion // Methods

    #region Events

    /// <summary>
    /// Event raised when changed occurs.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// On the property changed.
    /// </summary>
    /// <param name="strPropertyName">Name of the property.</param>
    protected virtual void OnPropertyChanged(string strPropertyName)
    {
      // With no subscribers there is nothing to raise, so the constructor's Meals assignment
      // raises nothing.
      if(PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
    }

    #endregion // Events
  }
}
