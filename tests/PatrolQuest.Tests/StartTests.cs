using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LoadingManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.LocationManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;

namespace PatrolQuest.Tests
{
    // The program runs from the preloader through GameMain to the first level or the map.
    public class StartTests
    {
        private static LocationManager LoadedLocation()
        {
            var manager = Game.Find<LocationManager>();
            return manager != null && manager.LocationController != null ? manager : null;
        }

        [Fact]
        public void FirstStartLoadsTheLevelOneLocation()
        {
            Game.Boot();
            Game.RunUntil(() => LoadedLocation() != null, 30f, "the level-1 location");
            Assert.Equal("Hospital", LoadedLocation().CurrentLocationID);
            Assert.Null(Game.Find<MapWindow>());
        }

        [Fact]
        public void SecondStartAfterAWonLevelOpensTheMapAndMarket()
        {
            // The saved data that a won level 1 leaves.
            Game.BootSaved(new PlayerProgress { TaskIdComplete = { 1 } });
            Game.RunUntil(() => Game.Find<MapWindow>() != null && Game.Find<MarketWindow>() != null, 30f, "the map and market windows");
            Assert.Null(LoadedLocation());
            // The loading screen was never shown, so it does not cover the map.
            Assert.Null(Game.Find<LoadingScreenManager>());
        }
    }
}
