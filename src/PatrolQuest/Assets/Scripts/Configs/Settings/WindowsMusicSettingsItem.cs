using System;
using UnityEngine;

using DRARITEC.PatrolQuest.Assets.Scripts.Utilities;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Configs.Settings
{
    /// <summary>
    /// One row of the window music table: a window type and the music ID played for it.
    /// </summary>
    [Serializable]
    public sealed class WindowsMusicSettingsItem
    {
        [CustomTextField(TextAnchor.MiddleCenter, FontStyle.Bold)]
        [SerializeField]
        private String _windowType;

        [CustomTextField(TextAnchor.MiddleCenter, FontStyle.Bold)]
        [SerializeField]
        private String _musicID;

        public String WindowType => _windowType;

        public String MusicID => _musicID;
    }
}
