/*
 * Holds one restaurant search response (matching restaurants, facet strings and a total count),
 * and each setter raises PropertyChanged with its property's name on every assignment, even when
 * the value is unchanged.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;

namespace PelteDex.Services
{
    [Serializable(), KnownType(typeof(OpenDiningRestaurant))]
    public class RestaurantSearchResult : INotifyPropertyChanged
    {
        private OpenDiningRestaurant[] results;
        private List<string> facets;
        private double count;

        [DataMember]
        public virtual OpenDiningRestaurant[] Results
        {
            get { return results; }
            set { results = value; 
            
            OnPropertyChanged("Results"); 
        }}

        [DataMember]
        public virtual List<string> Facets
        {
            get { return facets; }
            set { facets = value;
            OnPropertyChanged("Facets");
            
            }
        }

        [DataMember]
        public virtual double Count
        {
            get { return count; }
            set { count = value; 
            		
            OnPropertyChanged("Count");
            }
        }

        public RestaurantSearchResult()
        {
            // Assigning through the property rather than the field makes Results start as an empty
            // array instead of null, while Facets is left null.
            Results = new OpenDiningRestaurant[0];
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            // With no subscribers the event is null, so this check keeps the constructor's
            // assignment from throwing.
            if (PropertyChanged != null)
                PropertyChanged(this,
                    new PropertyChangedEventArgs(strPropertyName));
        }
    }
}
