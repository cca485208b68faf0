/*
 * A bottle graphic record with an ID, a name and an image name, plus rotation, width and height
 * held as doubles whose units are not fixed here.
 */
using System;

namespace PelteDex.Shared
{
    public interface IWineBottle : IDbItem
    {
        String BottleID {
            get;
            set;
        }

        String Name {
            get;
            set;
        }

        String ImageName {
            get;
            set;
        }

        Double Rotation {
            get;
            set;
        }

        Double Width {
            get;
            set;
        }

        Double Height {
            get;
            set;
        }

        IWineBottle Clone();
    }
}
