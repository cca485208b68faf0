/*
 * Contract for a named, described place in a cellar, tied to one layout and copyable.
 */
using System;

namespace PelteDex.Shared
{
    public interface ICellarLocation : IDbItem
    {
        String LocationID { get; set; }
        ICellarLayout Layout { get; set; }
        String Name { get; set; }
        String Description { get; set; }

        ICellarLocation Clone();
    }
}
