/*
 * Extends SearchEventArgs with wine-specific criteria, so handlers can check SearchType to choose
 * the wine path.
 */
using System;
using System.Collections.Generic;
using PelteDex.Shared;

namespace PelteDex.Core
{
    public class WineSearchEventArgs : SearchEventArgs
    {
        public WineTypes Type { get; set; }

        public string Notes { get; set; }

        public string HowToServe { get; set; }

        /// <summary>
        /// The wine types wanted; null for any.
        /// </summary>
        public List<WineTypes> Types { get; set; }

        /// <summary>
        /// The countries wanted; null for any.
        /// </summary>
        public List<string> Countries { get; set; }

        public WineSearchEventArgs() : base()
        {
            // Unspecified means no wine type is chosen until a caller sets one.
            this.Type = WineTypes.Unspecified;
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
