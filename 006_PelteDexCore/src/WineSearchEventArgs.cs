/*
 * Extends SearchEventArgs with wine-specific criteria, so handlers can check SearchType to choose
 * the wine path.
 */
using System;
using PelteDex.Shared;

namespace PelteDex.Core
{
    public class WineSearchEventArgs : SearchEventArgs
    {
        public WineTypes Type { get; set; }

        public string Notes { get; set; }

        public string HowToServe { get; set; }

        public WineSearchEventArgs() : base()
        {
            // Invalid means no wine type is chosen until a caller sets one.
            this.Type = WineTypes.Invalid;
        }

        /// <summary>
        /// This is a fixed override, so setting Type never changes it.
        /// </summary>
        public override PairingTypes SearchType
        {
            get { return PairingTypes.Wine; }
        }
    }
}
