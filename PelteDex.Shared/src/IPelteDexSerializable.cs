/*
 * Lets an object render itself as a LINQ to XML element.
 */
using System;
using System.Xml.Linq;

namespace PelteDex.Shared
{
	public interface IPelteDexSerializable
	{
		XElement ToXElement();
	}
}
