using System.IO;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts;
using NormeNo;
using UnityEngine;
using UnityUi.Localization;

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
            // The one BannerManager's prefab holds; its Start passes this zone on Android.
            var normeNo = Game.Find<NormeNoMain>();
            Assert.Same(NormeNoMain.Instance, normeNo);
            normeNo.Init(Localization.Get("ANDROID_BANNER_ID"));
            var picture = Path.Combine(Application.temporaryCachePath, "normeno_pictures", "banner1.png");
            Game.RunUntil(() => File.Exists(picture) && PlayerPrefs.GetInt("normeno.show_banner_interval", 0) == 10, 10f, "the banner config and picture");
        }
    }
}
