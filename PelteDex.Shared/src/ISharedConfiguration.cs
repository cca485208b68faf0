/*
 * Settings shared across the program: the snapshots path, measurement type, unit system, the
 * temperature scale used for display, a default author and a Flickr token. Units and
 * TemperatureDisplay each allow an Auto value as well as the fixed choices.
 */
using System;
using System.Xml.Serialization;

namespace PelteDex.Shared
{
    public interface ISharedConfiguration
    {
        String SnapshotsPath
        {
            get;
            set;
        }

        Constants.MeasurementTypes Measures
        {
            get;
            set;
        }

        UnitSystems Units
        {
            get;
            set;
        }

        TemperatureTypes TemperatureDisplay {
            get;
            set;
        }

        String DefaultAuthor
        {
            get;
            set;
        }

        String FlickrToken
        {
            get;
            set;
        }
    }
}
