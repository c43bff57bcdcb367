using System.IO;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts;
using NormeNo;
using UnityEngine;

namespace PatrolQuest.Tests
{
    // The game's network parts against the server stand-ins (stubs/Servers).
    public class ServersTests
    {
        private static void BootWithServers()
        {
            Game.StartServers();
            Game.Boot();
            Game.RunUntil(() => Game.Find<GameMain>() != null, 10f, "GameMain");
        }

        [Fact]
        public void NormeNoDownloadsConfigMetadataAndPicture()
        {
            BootWithServers();
            // BannerManager's Start hands the Android zone to the NormeNo its prefab holds.
            Assert.Same(NormeNoMain.Instance, Game.Find<NormeNoMain>());
            var picture = Path.Combine(Application.temporaryCachePath, "normeno_pictures", "banner1.png");
            Game.RunUntil(() => File.Exists(picture) && PlayerPrefs.GetInt("normeno.show_banner_interval", 0) == 10, 10f, "the banner config and picture");
        }
    }
}
