/*
 * A wine region record holding region and sub-region names, a country, and a separate country
 * code.
 */
using System;

namespace PelteDex.Shared
{
    public interface IWineRegion : IDbItem
    {
        String RegionID { get; set; }

        String RegionName { get; set; }

        String SubRegionName { get; set; }

        String Country { get; set; }

        String CountryCode { get; set; }

        IWineRegion Clone();
    }
}
