/*
 * A dictionary term with its definition text and an integer id.
 */
using System;

namespace PelteDex.Shared
{
	public interface IDefinition
	{
        Int32 DefinitionID { get; set; }
		String Term { get; set; }
		String Definition { get; set; }
	}
}
