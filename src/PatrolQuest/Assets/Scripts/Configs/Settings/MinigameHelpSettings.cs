/*
 * Stores a help delay and a maximum fail count for each minigame type. The values are serialized
 * as a list and read through a dictionary. The constructor seeds one entry for every MinigameTypes
 * value, with delay 10 and 3 fails. OnAfterDeserialize then rebuilds the dictionary from the list,
 * and the indexer reads that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
	[Serializable]
	public class MinigameHelpSettings : ISerializationCallbackReceiver
	{
		private const Single DefaultHelpDelay = 10f;
		private const Int32 DefaultHelpFails = 3;

		[SerializeField]
		private List<MinigaHelpSettingsItem> _items;
		/// <summary>
		/// Not serialized. It stays null until OnAfterDeserialize runs, so the indexer works only
		/// after deserialization has happened.
		/// </summary>
		private Dictionary<MinigameTypes, SettingsItem> _itemsDictionary;

		public MinigameHelpSettings()
		{
			_items = new List<MinigaHelpSettingsItem>();
			foreach (var type in Enum.GetValues(typeof(MinigameTypes)))
			{
				_items.Add(new MinigaHelpSettingsItem((MinigameTypes)type, DefaultHelpDelay, DefaultHelpFails));
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a minigame type that has no list entry.
		/// </summary>
		public SettingsItem this[MinigameTypes minigameType] => _itemsDictionary[minigameType];

		#region ISerializationCallbackReceiver implementation

		public void OnAfterDeserialize()
		{
			// ToDictionary throws ArgumentException if two list entries share a minigame type, so
			// each type must appear only once in the list.
			_itemsDictionary = _items.ToDictionary(item => item.MinigameType, item => item.SettingsItem);
		}

		public void OnBeforeSerialize()
		{
		}

		#endregion

		[Serializable]
		private class MinigaHelpSettingsItem
		{
			[SerializeField]
			private MinigameTypes _minigameType;

			[SerializeField]
			private SettingsItem _settingsItem;

			public MinigaHelpSettingsItem(MinigameTypes minigameType, Single minigameHelpDelay, Int32 minigameMaxFails)
			{
				_minigameType = minigameType;
				_settingsItem = new SettingsItem(minigameHelpDelay, minigameMaxFails);
			}

			public MinigameTypes MinigameType => _minigameType;

			public SettingsItem SettingsItem => _settingsItem;
		}

		[Serializable]
		public class SettingsItem
		{
			[SerializeField]
			private Single _minigameHelpDelay;

			[SerializeField]
			private Int32 _minigameMaxFails;

			public SettingsItem(Single minigameHelpDelay, Int32 minigameMaxFails)
			{
				_minigameHelpDelay = minigameHelpDelay;
				_minigameMaxFails = minigameMaxFails;
			}

			public Single MinigameHelpDelay => _minigameHelpDelay;

			public Int32 MinigameMaxFails => _minigameMaxFails;
		}
	}
}
