/*
 * A supplier's contact record made of strings: company, two address lines, city, post code,
 * country, phone, email, URL and notes. It also holds the list of ISuppliedItem objects the
 * supplier provides. Because that list uses the shared base type, one supplier can list recipes
 * and wines together, and each item's ItemType can be read to tell them apart.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public interface ISupplier : IDbItem
    {
        String SupplierID {
            get;
            set;
        }

        String Company {
            get;
            set;
        }

        String Address1 {
            get;
            set;
        }

        String Address2 {
            get;
            set;
        }

        String City {
            get;
            set;
        }

        String PostCode {
            get;
            set;
        }

        String Country {
            get;
            set;
        }

        String Phone {
            get;
            set;
        }

        String Email {
            get;
            set;
        }

        String Url {
            get;
            set;
        }

        String Notes {
            get;
            set;
        }

        IList<ISuppliedItem> SuppliedItems {
            get;
            set;
        }

        ISupplier Clone();
    }
}
