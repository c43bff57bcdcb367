/*
 * Declares contract resolution, value access and metadata type interfaces, plus a generic
 * constructor delegate that takes variable arguments.
 */
using System;

namespace Newtonsoft.Json.Serialization
{
	public interface IContractResolver
	{
		JsonContract ResolveContract(Type type);
	}

	internal interface IMetadataTypeAttribute
	{
		Type MetadataClassType { get; }
	}

	public interface IValueProvider
	{
		void SetValue(object target, object value);
		object GetValue(object target);
	}

	public delegate object ObjectConstructor<T>(params object[] args);
}
