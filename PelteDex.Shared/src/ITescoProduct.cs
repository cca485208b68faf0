/*
 * Describes one product line: its identifiers and barcode, price and unit price, current and new
 * quantities, and notes for the shopper. It also holds offer details, usage and storage text,
 * cheaper and healthier alternatives given by product ID, and nutrition figures. A product can be
 * compared, cloned, printed, and turned into another product object through ToProduct.
 */
using System;

namespace PelteDex.Shared
{
    public interface ITescoProduct
    {
        String Name {
            get;
            set;
        }

        string ProductId {
            get;
            set;
        }

        string BaseProductId {
            get;
            set;
        }

        string EANBarcode {
            get;
            set;
        }

        string ProductType {
            get;
            set;
        }

        Double Price {
            get;
            set;
        }

        double UnitPrice {
            get;
            set;
        }

        string UnitType {
            get;
            set;
        }

        string PriceDescription {
            get;
            set;
        }

        double Quantity {
            get;
            set;
        }

        double NewQuantity {
            get;
            set;
        }

        string NoteForPersonalShopper {
            get;
            set;
        }

        string SubstitutionNote {
            get;
            set;
        }

        string ImagePath {
            get;
            set;
        }

        string OfferPromotion {
            get;
            set;
        }

        string OfferValidity {
            get;
            set;
        }

        string OfferLabelImagePath {
            get;
            set;
        }

        float Rating {
            get;
            set;
        }

        string ExtendedDescription {
            get;
            set;
        }

        string CookingAndUsage {
            get;
            set;
        }

        string StorageInfo {
            get;
            set;
        }

        /// <summary>
        /// Held as a string rather than a number, so callers must parse it before comparing it with
        /// Quantity.
        /// </summary>
        string MaximumPurchaseQuantity {
            get;
            set;
        }

        string CheaperAlternativeProductId {
            get;
            set;
        }

        string HealthierAlternativeProductId {
            get;
            set;
        }

        /// <summary>
        /// Each nutrient comes as a pair: an amount and an int percent. The amount is a float in
        /// grammes, or an int count for calories; for example RDA_Sugar_Grammes goes with
        /// RDA_Sugar_Percent.
        /// </summary>
        int RDA_Calories_Count {
            get;
            set;
        }

        int RDA_Calories_Percent {
            get;
            set;
        }

        float RDA_Sugar_Grammes {
            get;
            set;
        }

        int RDA_Sugar_Percent {
            get;
            set;
        }

        float RDA_Fat_Grammes {
            get;
            set;
        }

        int RDA_Fat_Percent {
            get;
            set;
        }

        float RDA_Saturates_Grammes {
            get;
            set;
        }

        int RDA_Saturates_Percent {
            get;
            set;
        }

        float RDA_Salt_Grammes {
            get;
            set;
        }

        int RDA_Salt_Percent {
            get;
            set;
        }

        /// <summary>
        /// Redeclared so it is part of this contract; any class already satisfies it through the
        /// ToString it inherits from System.Object.
        /// </summary>
        String ToString();

        /// <summary>
        /// There are two overloads: this one takes any object, and the next is typed to another
        /// product.
        /// </summary>
        Int32 CompareTo( Object obj );

        Int32 CompareTo( ITescoProduct other );

        /// <summary>
        /// Returns Object, so callers must cast the result to the type they expect.
        /// </summary>
        Object ToProduct();

        ITescoProduct Clone();
    }
}
