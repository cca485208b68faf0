/*
 * Lets the service's product type serve as an ITescoProduct: it prints as name and ID, sorts by
 * name then price, and copies itself shallowly.
 */
using System;
using PelteDex.Shared;

namespace PelteDex.Core.TescoSecureEndpoint
{
    /// <summary>
    /// The service's product is the program's ITescoProduct.
    /// </summary>
    public partial class Product : ITescoProduct
    {
        public override string ToString()
        {
            return String.Format("{0} ({1})", Name, ProductId);
        }

        public int CompareTo(object obj)
        {
            ITescoProduct product = obj as ITescoProduct;
            // Anything that is not an ITescoProduct, null included, sorts before this product.
            if (product == null) return 1;

            return CompareTo(product);
        }

        /// <summary>
        /// Orders by Name, with Price breaking ties, as TescoProductBase does.
        /// </summary>
        public int CompareTo(ITescoProduct other)
        {
            if (other == null) return 1;

            int result = string.Compare(Name, other.Name, StringComparison.CurrentCulture);
            if (result != 0) return result;

            // When names are equal, such as two "Milk" items, Price decides and the cheaper one
            // sorts first.
            return Price.CompareTo(other.Price);
        }

        public object ToProduct()
        {
            return this;
        }

        public ITescoProduct Clone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares any reference-type
            // members with the original.
            return (Product)MemberwiseClone();
        }
    }
}
