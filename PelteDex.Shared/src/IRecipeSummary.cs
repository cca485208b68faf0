/*
 * Holds the short form of a recipe as five read-write strings: ID, name, description, an image
 * string and a URL.
 */
using System;

namespace PelteDex.Shared
{
    public interface IRecipeSummary
    {
        string ID
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        string Image
        {
            get;
            set;
        }

        String URL
        {
            get;
            set;
        }
    }
}
