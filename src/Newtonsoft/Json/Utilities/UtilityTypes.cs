/*
 * Declares creator delegates and internal wrapper interfaces that expose the object each wrapped
 * list or dictionary holds.
 */
using System.Collections;

namespace Newtonsoft.Json.Utilities
{
	internal delegate T Creator<T>();

	public delegate object D1();

	internal interface IWrappedCollection : IList
	{
		object UnderlyingCollection { get; }
	}

	internal interface IWrappedDictionary : IDictionary
	{
		object UnderlyingDictionary { get; }
	}

	internal interface IWrappedList : IList
	{
		object UnderlyingList { get; }
	}
}
