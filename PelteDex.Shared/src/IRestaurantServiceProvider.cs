/*
 * Adds restaurant search, optionally near a latitude and longitude and with a required page number
 * and limit, plus a detail lookup by restaurant ID.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public interface IRestaurantServiceProvider : IServiceProvider
    {
        List< ILocation > SearchRestaurants( string searchTerm, Double? lat, Double? longitude, Int32 pageNumber, Int32 limit );

        ILocation FindRestaurantDetails( string restaurantId );
    }
}
