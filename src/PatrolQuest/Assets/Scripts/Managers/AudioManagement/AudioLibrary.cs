/*
 * A ScriptableObject asset that holds a serialized list of audio entries, each with a path, ID,
 * source type and description. Entries are reached through an indexer keyed by path.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;
using System;
using System.Linq;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement
{
    [CreateAssetMenu(fileName = "AudioLibrary.asset", menuName = "DRARITEC/PatrolQuest/AudioLibrary")]
    public class AudioLibrary : ScriptableObject
    {
        [Serializable]
        public class AudioLibraryItem
        {
            [SerializeField]
            private string _path;
            public string ID;
            public AudioSourceTypes SourceType;
            public string Description;

            public AudioLibraryItem(string path)
            {
                _path = path;
            }

            public string Path
            {
                get
                {
                    return _path;
                }
            }
        }

        [Serializable]
        private class ItemsWrapper : AbstractListWrapper<AudioLibraryItem>
        {
        }

        [SerializeField]
        private ItemsWrapper _audioLibraryItems;

        public AudioLibraryItem this[string path]
        {
            get
            {
                // Searches the list in order, so it returns the first entry with this path, or
                // null when none has it.
                return _audioLibraryItems.FirstOrDefault(item => item.Path == path);
            }
            set
            {
                // The setter only appends. If an entry with this path already exists, value is
                // discarded and the entry is not replaced. The key is never compared with value's
                // own Path.
                AudioLibraryItem existing = _audioLibraryItems.FirstOrDefault(item => item.Path == path);
                if (existing == null)
                {
                    _audioLibraryItems.Add(value);
                }
            }
        }
    }
}
