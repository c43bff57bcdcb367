using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Utilities
{
	/// <summary>
	/// A serializable list that config classes subclass per item type, since the serializer needs
	/// a concrete class for each.
	/// </summary>
	[Serializable]
	public abstract class AbstractListWrapper<T> : AbstractListWrapper, IEnumerable<T>
	{
		[SerializeField]
		private List<T> _items = new List<T>();

		public List<T> Items => _items;

		public int Count => _items.Count;

		public T this[int index] => _items[index];

		public void Add(T item)
		{
			_items.Add(item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
