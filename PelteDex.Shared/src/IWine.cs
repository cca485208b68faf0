/*
 * The full wine record, extending ISuppliedItem with its own WineID, suppliers, style, type,
 * region, country, serving notes, bottle size, cost and stock. It also holds categories, images,
 * pairings and ratings. Its dates cover the drinking window, the vintage, creation and last
 * change, all as DateTime.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public interface IWine : ISuppliedItem
    {
        String WineID {
            get;
            set;
        }

        IList<ISupplier> Suppliers {
            get;
            set;
        }

        String Style
        {
            get;
            set;
        }

        /// <summary>
        /// Type is a WineTypes value, while Style is a separate free-text string.
        /// </summary>
        WineTypes Type {
            get;
            set;
        }

        IWineRegion Region {
            get;
            set;
        }

        String Country {
            get;
            set;
        }

        String HowToServe {
            get;
            set;
        }

        String Notes {
            get;
            set;
        }

        Double BottleSize {
            get;
            set;
        }

        Double BottleCost {
            get;
            set;
        }

        Double StockQuantity {
            get;
            set;
        }

        String Url {
            get;
            set;
        }

        IList<IAssignedRecipeCategory> Categories {
            get;
            set;
        }

        IList<IWineImage> Images {
            get;
            set;
        }

        IList<IDbPairing> Pairings {
            get;
            set;
        }

        Double Servings {
            get;
            set;
        }

        /// <summary>
        /// Uses the WineTemperature enum, where Any is 0, rather than the ITemperature type that
        /// IRecipe uses for Preheat.
        /// </summary>
        WineTemperature Temperature {
            get;
            set;
        }

        Int32 Rating {
            get;
            set;
        }

        Boolean IsRated {
            get;
            set;
        }

        /// <summary>
        /// WineAttributes is a flags enum, so one value can hold several attributes at once.
        /// </summary>
        WineAttributes Attributes {
            get;
            set;
        }

        string BestWith {
            get;
            set;
        }

        /// <summary>
        /// DrinkFrom and DrinkTo are DateTime rather than nullable, so they can never be null and
        /// an unset bound reads as whatever date the implementation stores.
        /// </summary>
        DateTime DrinkFrom {
            get;
            set;
        }

        DateTime DrinkTo {
            get;
            set;
        }

        DateTime Vintage {
            get;
            set;
        }

        DateTime Created {
            get;
            set;
        }

        DateTime LastModified {
            get;
            set;
        }

        IWine Clone();
    }
}
