using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.UI;

namespace PatrolQuest.Tests
{
    // The menus, each from the program's start: a second start, saved as the game leaves it once
    // level 1 is won, opens the map.
    public class MenuTests
    {
        private static MapWindow BootToMap(PlayerProgress progress = null)
        {
            Game.Boot();
            var data = new PersistentData { IsFirstStart = false };
            data.SetValue("Progress", PersistentData.SaveToString(progress ?? new PlayerProgress { TaskIdComplete = { 1 } }));
            Game.RunUntil(() => Game.Find<MapWindow>() != null && Game.Find<MainMenuUIController>() != null, 30f, "the map window");
            Game.Run(0.5f);
            return Game.Find<MapWindow>();
        }

        private static T Resolve<T>() => ExtendedSceneObject.Builder.Resolve<T>();

        private static void Click(Component c) => c.GetComponent<Button>().onClick.Invoke();

        private static T Bar<T>(Component window) where T : Component => window.GetComponentInChildren<MainMenuUIController>(true).GetComponentInChildren<T>(true);

        [Fact]
        public void MainMenuBarOnTheMapShowsItsButtonsOpensTheGateAndQuitsOnBack()
        {
            var map = BootToMap();
            Assert.True(Bar<MainMenuBackButtonController>(map).gameObject.activeSelf);
            Assert.True(Bar<MainMenuOptionsButtonController>(map).gameObject.activeSelf);
            Assert.False(Bar<MainMenuBuyButtonController>(map).gameObject.activeSelf);
            Click(Bar<MainMenuOptionsButtonController>(map));
            Assert.NotNull(Game.Find<ParentalControlWindow>());
            Game.Run(1f);
            Click(Bar<MainMenuBackButtonController>(map));
            Assert.True(Engine.Quitting);
        }

        [Fact]
        public void MapTaskChosenLeadsToCharacterSelection()
        {
            var map = BootToMap();
            var task = map.GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null);
            Assert.Equal(2, task.CurrentTask.LevelID);
            Click(task);
            Assert.Equal(2, Resolve<TasksManager>().SelectedTask.LevelID);
            task.GetComponent<Animator>().Play("button_active");
            Game.RunUntil(() => Game.Find<CharacterSelectionWindow>() != null, 10f, "character selection");
            Assert.True(map == null);
            Assert.Equal("Toska", Resolve<PersistentData>().Progress.CurrentTrackType.ToString());
        }
    }
}
