/*
 * Plain holder for an opening and a closing date and time.
 */
using System;

namespace PelteDex.Shared {
   public class OpeningTime {
      public DateTime Opens { get; set; }
      public DateTime Closes { get; set; }
   }
}
