/*
 * An item image tied to a recipe by RecipeID, with separate string fields for a Flickr ID and a
 * Picasa URI.
 */
using System;

namespace PelteDex.Shared
{
    public interface ISnapshot : IItemImage
    {
        String FlickrID
        {
            get;
            set;
        }

        String PicasaUri
        {
            get;
            set;
        }

        String RecipeID {
            get;
            set;
        }
    }
}
