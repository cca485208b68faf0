/*
 * A flatter wine record than IWine: categories are plain name strings and labels are
 * OnlineWineLabel objects, beside price, region, suppliers, a vintage held as a DateTime, and a
 * URL.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public interface IServiceWine
    {
        String ID { get; set; }

        String Name { get; set; }

        String Description { get; set; }

        Double BottleCost { get; set; }

        IWineRegion Region { get; set; }

        List<OnlineWineLabel> Labels { get; set; }

        List<String> CategoryNames { get; set; }

        List<ISupplier> Suppliers { get; set; }

        DateTime Vintage { get; set; }

        String Url { get; set; }
    }
}
