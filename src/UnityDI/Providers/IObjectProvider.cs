/*
 * Supplies objects for Container.RegisterProvider, which calls GetObject with the container on
 * each resolve.
 */
using System;

namespace UnityDI.Providers
{
	public interface IObjectProvider<T> : IDisposable where T : class
	{
		T GetObject(Container container);
	}
}
