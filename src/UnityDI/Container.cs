using System;
using System.Collections.Generic;
using System.Reflection;
using UnityDI.Providers;
using UnityEngine;

namespace UnityDI
{
	/// <summary>
	/// Maps a type and an optional name to the way its object is obtained, and fills the
	/// [Dependency] properties of objects from those registrations.
	/// </summary>
	public class Container
	{
		private readonly Dictionary<(Type, string), Func<object>> _registrations = new Dictionary<(Type, string), Func<object>>();

		protected Container Register(Type type, string name, Func<object> resolver)
		{
			_registrations[(type, name)] = resolver;
			return this;
		}

		public Container RegisterInstance<T>(T instance, string name = null) where T : class
		{
			return Register(typeof(T), name, () => instance);
		}

		public Container RegisterType<T>() where T : class
		{
			return RegisterType<T, T>();
		}

		// Every resolve builds a new object.
		public Container RegisterType<TBase, TDerived>(string name = null) where TDerived : class, TBase
		{
			return Register(typeof(TBase), name, () =>
			{
				var instance = Create(typeof(TDerived));
				BuildUp(instance);
				return instance;
			});
		}

		public Container RegisterSingleton<T>(string name = null) where T : class
		{
			return RegisterSingleton<T, T>(name);
		}

		// The object is built on the first resolve and shared afterwards; it is stored before its
		// own dependencies are filled, so two singletons may depend on each other.
		public Container RegisterSingleton<TBase, TDerived>(string name = null) where TDerived : class, TBase
		{
			TDerived instance = null;
			return Register(typeof(TBase), name, () =>
			{
				if (instance == null)
				{
					BuildUp(instance = (TDerived)Create(typeof(TDerived)));
				}
				return instance;
			});
		}

		public Container RegisterProvider<T>(IObjectProvider<T> provider, string name = null) where T : class
		{
			return Register(typeof(T), name, () => provider.GetObject(this));
		}

		// The constructor with the most parameters is used, each parameter resolved by its type.
		private object Create(Type type)
		{
			ConstructorInfo constructor = null;
			foreach (var candidate in type.GetConstructors())
			{
				if (constructor == null || candidate.GetParameters().Length > constructor.GetParameters().Length)
				{
					constructor = candidate;
				}
			}
			var parameters = constructor.GetParameters();
			var arguments = new object[parameters.Length];
			for (var i = 0; i < parameters.Length; i++)
			{
				arguments[i] = Resolve(parameters[i].ParameterType, null);
			}
			return constructor.Invoke(arguments);
		}

		public T Resolve<T>(string name = null)
		{
			return (T)Resolve(typeof(T), name);
		}

		public object Resolve(Type type, string name)
		{
			Func<object> resolver;
			if (!_registrations.TryGetValue((type, name), out resolver))
			{
				throw new ContainerException("Nothing is registered for " + type.FullName + (name == null ? "" : " named \"" + name + "\""));
			}
			return resolver();
		}

		/// <summary>
		/// Fills every public [Dependency] property, inherited ones included. A dependency that
		/// cannot be resolved is logged and set to null.
		/// </summary>
		public void BuildUp(object target)
		{
			var type = target.GetType();
			foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				var attribute = (DependencyAttribute)Attribute.GetCustomAttribute(property, typeof(DependencyAttribute));
				if (attribute == null)
				{
					continue;
				}

				object value = null;
				try
				{
					value = Resolve(property.PropertyType, attribute.Name);
				}
				catch (Exception exception)
				{
					Debug.LogError((exception.InnerException ?? exception) + " while resolving " + type.FullName + "." + property.Name);
				}
				// A private setter of an inherited property is visible only through its declaring type.
				var setter = property.DeclaringType.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).GetSetMethod(true);
				setter.Invoke(target, new[] { value });
			}
		}
	}
}
