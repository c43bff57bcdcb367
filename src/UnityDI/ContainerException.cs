/*
 * Error thrown when a registration or a scene object cannot be resolved.
 */
using System;

namespace UnityDI
{
	public class ContainerException : Exception
	{
		public ContainerException(string message) : base(message)
		{
		}
	}
}
