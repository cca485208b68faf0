/*
 * Event data that carries a single integer, fixed at construction.
 */
using System;

namespace PelteDex.Shared
{
	public class IntegerEventArgs: EventArgs
	{
		public int Value { get; private set; }
		
		public IntegerEventArgs(int value)
		{
			Value = value;
		}
	}
}
