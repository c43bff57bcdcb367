using UnityEngine;

namespace DRARITEC.Unity.Extensions
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Searches the whole hierarchy below the object, depth first, for a child with the name;
		/// null when there is none.
		/// </summary>
		public static GameObject FindChild(this GameObject gameObject, string name)
		{
			foreach (Transform child in gameObject.transform)
			{
				if (child.name == name)
				{
					return child.gameObject;
				}

				GameObject found = child.gameObject.FindChild(name);
				if (found != null)
				{
					return found;
				}
			}

			return null;
		}
	}
}
