/*
 * Switches between the main menu and game scenes and tracks which scene is current. Each public
 * method changes the audio preset right away, even before subscription. It then returns the chain
 * built by LoadScene, whose deferred steps run only when that chain is subscribed.
 */
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.AudioManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using UniRx;
using UnityDI;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement
{
    public class SceneManager
    {
        [Dependency]
        public UIManager UIManager { private get; set; }

        [Dependency] 
        public AudioManager AudioManager { private get; set; }

        /// <summary>
        /// Holds the enum's default value until a first load completes.
        /// </summary>
        private SceneTypes _currentSceneType;

        public SceneTypes CurrentSceneType => _currentSceneType;

        public IObservable<Unit> LoadMainMenuScene()
        {
            AudioManager.ChangeAudioPreset("MainMenu");

            IObservable<Unit> observable = LoadScene(SceneTypes.MainMenu);

            return observable;
        }

        public IObservable<Unit> LoadGameScene()
        {
			AudioManager.ChangeAudioPreset("Slide");

			return LoadScene(SceneTypes.Game);
        }

        private IObservable<Unit> LoadScene(SceneTypes scene)
        {
            string sceneName = ScenesDictionary.GetSceneName(scene);
            
            // The steps run strictly in order: the old scene's windows unload, the scene loads,
            // the new scene's windows load, then unused assets are freed. Defer keeps
            // LoadSceneAsync and UnloadUnusedAssets from starting while the chain is being built
            // instead of when their turn comes.
            var observable = Observable.Concat(
                    UIManager.UnloadWindowsByScene(_currentSceneType),
                    Observable.Defer(() => UnityEngine.SceneManagement.SceneManager
                        .LoadSceneAsync(sceneName)
                        .AsAsyncOperationObservable()
                        .AsUnitObservable()),
                    UIManager.LoadWindowsByScene(scene),
                    Observable.Defer(() => Resources
                        .UnloadUnusedAssets()
                        .AsAsyncOperationObservable()
                        .AsUnitObservable())
                )
                .DoOnSubscribe(() => {
					SceneDependentCache.Clear();
				})
                .DoOnCompleted(() => OnSceneLoadedHandler(scene));

            return observable;
        }

        private void OnSceneLoadedHandler(SceneTypes loadedSceneType)
        {
            _currentSceneType = loadedSceneType;
        }
    }
}
