/*
 * Maps each scene type to its scene name and its project path. For example, Game gives
 * Assets/Scenes/Game.unity.
 */
using System.Collections.Generic;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement
{
    public static class ScenesDictionary
    {
        private const string ScenePathTemplate = "Assets/Scenes/{0}.unity";
        
        private static Dictionary<SceneTypes, string> _scenes = new Dictionary<SceneTypes, string> {
            { SceneTypes.Start, "_Start" },
            { SceneTypes.MainMenu, "MainMenu" },
            { SceneTypes.Game, "Game" },
        };

        /// <summary>
        /// A scene type missing from the table throws KeyNotFoundException.
        /// </summary>
        public static string GetSceneName(SceneTypes sceneType)
        {
            return _scenes[sceneType];
        }

        public static string GetScenePath(SceneTypes sceneType)
        {
            return string.Format(ScenePathTemplate, _scenes[sceneType]);
        }
    }
}
