using System;

namespace PelteDex.Shared
{
	public interface IPelteDexSerializable
	{
		Object ToXElement();
	}
}
