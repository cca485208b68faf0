/*
 * A temperature value paired with its unit type. The abbreviation and long description are
 * get-only here, so each implementation supplies them.
 */
using System;

namespace PelteDex.Shared
{
    public interface ITemperature
    {
        Double Value {
            get;
            set;
        }

        TemperatureTypes UnitType {
            get;
            set;
        }

        String UnitAbbreviation { get; }

        String LongDescription { get; }

        ITemperature Clone();
    }
}
