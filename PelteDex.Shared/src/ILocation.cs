/*
 * Contract for a place with contact and address details, latitude and longitude, and opening
 * times.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public interface ILocation : IDbItem
    {
        String LocationID { get; set; }
        String Name { get; set; }
        String Description { get; set; }
        String Url { get; set; }
        String Address { get; set; }
        String PostCode { get; set; }
        String County { get; set; }
        String Country { get; set; }
        Double Latitude { get; set; }
        Double Longitude { get; set; }
        /// <summary>
        /// The dictionary is keyed by DayOfWeek, so each day holds at most one OpeningTime.
        /// </summary>
        IDictionary<DayOfWeek, OpeningTime> OpeningTimes { get; set; }

        ILocation Clone();
    }
}
