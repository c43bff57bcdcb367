/*
 * Marks a property for Container.BuildUp to fill; a null Name picks the unnamed registration.
 */
using System;

namespace UnityDI
{
	[AttributeUsage(AttributeTargets.Property)]
	public class DependencyAttribute : Attribute
	{
		public DependencyAttribute(string name = null)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
