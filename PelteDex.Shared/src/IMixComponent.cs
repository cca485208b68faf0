/*
 * Drink ingredient contracts. A component has a name, description, image and proof, and a mixed
 * component adds the drink id and its percentage share.
 */
using System;

namespace PelteDex.Shared
{
	public interface IMixComponent : IDbItem
	{
		string ComponentID { get; set; }
		
		string Name { get; set; }
		string Description { get; set; }
        string ImageName { get; set; }

		Double Proof { get; set; }

		IMixComponent Clone();
	}

    public interface IMixedComponent : IMixComponent, IDbItem
    {
        string DrinkID { get; set; }
        Double Percentage { get; set; }

        new IMixedComponent Clone();
    }
}
