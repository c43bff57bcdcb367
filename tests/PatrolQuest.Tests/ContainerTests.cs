using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Assets.Scripts.Common;
using DRARITEC.PatrolQuest.Assets.Scripts.Configs;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.GameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.ResourceManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.SceneManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Factories;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace PatrolQuest.Tests
{
    // GameMain's wiring through UnityDI: SetupProviders, SetupContainer and BuildUp as Awake runs them.
    public class ContainerTests
    {
        private static GameMain BootToGameMain(out Container container)
        {
            // The container is read only after GameMain wakes; the cast throws if the Builder is
            // not a Container.
            Game.Boot();
            Game.RunUntil(() => Game.Find<GameMain>() != null, 10f, "GameMain to wake");
            container = (Container)ExtendedSceneObject.Builder;
            return Game.Find<GameMain>();
        }

        // A private field of a game object, or the one that holds an auto-property's value.
        private static object Get(object target, string name) => Game.Field<object>(target, name.StartsWith("_") ? name : "<" + name + ">k__BackingField");

        [Fact]
        public void GameMainGetsEveryDependencyFromTheContainer()
        {
            var main = BootToGameMain(out var container);
            // Each property marked with DependencyAttribute must hold the very instance the
            // container gives for that type and the attribute's Name.
            foreach (var property in typeof(GameMain).GetProperties().Where(p => p.IsDefined(typeof(DependencyAttribute))))
            {
                var value = Get(main, property.Name);
                Assert.True(value != null, property.Name);
                Assert.Same(container.Resolve(property.PropertyType, property.GetCustomAttribute<DependencyAttribute>().Name), value);
            }
            // The configs the container hands out are the ones GameMain holds.
            Assert.Same(Get(main, "_globalConfig"), container.Resolve<GlobalConfig>());
            Assert.Same(Get(main, "_tasksContainer"), container.Resolve<TasksContainer>());
            Assert.Same(Get(main, "_iapConfig"), container.Resolve<IAPConfig>());
        }

        [Fact]
        public void RegistrationsResolveByLifetimeAndName()
        {
            BootToGameMain(out var container);
            // SceneManager comes back as the same instance each time, while
            // LevelProgressBarManager comes back new on each resolve.
            Assert.Same(container.Resolve<SceneManager>(), container.Resolve<SceneManager>());
            Assert.NotSame(container.Resolve<LevelProgressBarManager>(), container.Resolve<LevelProgressBarManager>());

            var factory = container.Resolve<ICharacterFactory<IUICharacterController>>("UICharacterFactory");
            Assert.IsType<UICharacterFactory>(factory);
            Assert.Same(factory, container.Resolve<ICharacterFactory<IUICharacterController>>("UICharacterFactory"));
            Assert.IsType<MinigameCharacterFactory>(container.Resolve<IMinigameCharacterFactory>("MinigameCharacterFactory"));
            // The UI factory is registered only under its name, so resolving it without a name
            // throws, as does resolving MessagePopUp.
            Assert.Throws<ContainerException>(() => container.Resolve<ICharacterFactory<IUICharacterController>>());
            Assert.Throws<ContainerException>(() => container.Resolve<MessagePopUp>());

            // Every window and minigame factory reaches its manager, each with its own dependencies filled.
            var factories = container.Resolve<IEnumerable<IWindowFactory>>().ToArray();
            // These counts follow the registrations: 29 window factories, with as many entries in
            // the UIManager's map, and 16 minigame bindings. Adding or removing a factory means
            // changing them.
            Assert.Equal(29, factories.Length);
            Assert.All(factories, f => Assert.Same(container.Resolve<IResourceManager>(), Get(f, "ResourceManager")));
            Assert.Equal(29, ((IDictionary)Get(container.Resolve<UIManager>(), "_factories")).Count);
            Assert.Equal(16, ((IDictionary)Get(container.Resolve<MinigameManager>(), "_factoryTypeBindings")).Count);

            // A scene-object type is built per object, around that object: the map and market windows of a second start
            // each get their own attacher.
            new PersistentData { IsFirstStart = false };
            PlayerPrefs.Save();
            // keepData keeps what was saved just above, so this start is not a first one and
            // reaches the map and market windows.
            Game.Boot(keepData: true);
            Game.RunUntil(() => Game.Find<MapWindow>() != null && Game.Find<MarketWindow>() != null, 30f, "the map and market windows");
            Assert.All(new AbstractControllerManager[] { Game.Find<MapWindow>(), Game.Find<MarketWindow>() },
                window => Assert.Same(window, Get(Assert.IsType<UIAttacher>(window.Attacher), "SceneObject")));
        }

        [Fact]
        public void ManagersAreKeptAcrossScenesAsRegistered()
        {
            BootToGameMain(out var container);
            var ui = container.Resolve<UIManager>();
            var game = container.Resolve<GameManager>();
            Game.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu", 30f, "the main menu");
            Game.Run(0.5f);
            // The UIManager outlives the scene change. The GameManager resolved before the menu
            // now compares equal to null, and the container hands out a live one in its place.
            Assert.True(ui != null && ui == container.Resolve<UIManager>());
            Assert.True(game == null);
            Assert.True(container.Resolve<GameManager>() != null);
        }
    }
}
