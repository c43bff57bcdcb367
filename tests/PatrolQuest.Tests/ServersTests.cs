using System.IO;
using System.Linq;
using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Utility.DeveloperConsole;
using DRARITEC.Promocode;
using NormeNo;
using UnityDI.SceneObjectBinding;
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
        public void PromocodeServerAnswersKnownCodeAndRefusesUnknown()
        {
            BootWithServers();
            var sender = new GameObject("Promocode").AddComponent<PromocodeSender>();
            ServerAnswer answer = null;
            sender.OnAnswerReceived += a => answer = a;

            sender.SendCode("PATROLQUEST2017A");
            Game.RunUntilAnswered(() => answer != null, "the answer to a known code");
            Assert.True(answer.Success, answer.Message);

            answer = null;
            sender.SendCode("UNKNOWNCODE00000");
            Game.RunUntilAnswered(() => answer != null, "the answer to an unknown code");
            Assert.False(answer.Success);
            Assert.Equal("CodeNotFound", answer.Message);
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

        [Fact]
        public void DeveloperConsoleUploadsTheCurrentAndAnEarlierLog()
        {
            BootWithServers();
            var marker = "marker " + Game.Persistent;
            ExtendedSceneObject.Builder.Resolve<DeveloperConsole>().SaveLogs.WriteMessageToLogFile(marker);
            System.Threading.Thread.Sleep(1000); // log files are named to the second
            Game.Boot(keepData: true);
            Game.RunUntil(() => Game.Find<GameMain>() != null, 10f, "GameMain");
            var console = ExtendedSceneObject.Builder.Resolve<DeveloperConsole>();
            var earlier = Path.GetFileName(console.SaveLogs.LogFileNames.Single());
            var current = console.SaveLogs.GetLogDirectoryInfo().GetFiles().Single(f => f.Name != earlier).FullName;

            // As the console's Send buttons call it: the current log, and an earlier one by its file name.
            console.SendLogs(string.Empty, true);
            console.SendLogs(earlier);
            var received = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Game.Assets)), "..", "stubs", "Servers", "bin", "Debug", "net10.0", "received", "testlogs.example", "save.py");
            Func<Func<string, bool>, bool> arrived = match => Directory.Exists(received) && Directory.GetFiles(received).Select(File.ReadAllText).Any(match);
            Game.RunUntil(() => arrived(t => t.StartsWith(current + "\r\n")) && arrived(t => t.StartsWith(earlier + "\r\n") && t.Contains(marker)), 10f, "both uploads");
        }
    }
}
