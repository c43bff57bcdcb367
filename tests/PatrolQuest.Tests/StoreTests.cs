/*
 * Store and service behaviour is driven through the UI from a fresh or saved start. Helpers boot
 * to the map, open the shop (from the main menu, or from level 5's character selection on Varya's
 * card), pass or fail the parental gate and answer message popups. The tests then check
 * PersistentData progress, the saved "Progress" string in PlayerPrefs, popup texts, the analytics
 * event lists and Engine.OpenedUrls. A purchase only counts as paid once
 * IAPManager.Instance.MarkPaidForTest has marked its product; this class clears those marks around
 * every test.
 */
using System;
using System.IO;
using System.Linq;
using DRARITEC.IAP;
using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.CharacterSelection;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Market;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Options.ButtonControllers;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks.Buttons;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using GameAnalyticsSDK;
using NormeNo;
using UniRx;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityUi.Localization;

namespace PatrolQuest.Tests
{
    // Store and services: shop and purchase, IAP start-up and restore, parental gate, promocode,
    // banners, market, rating prompt and statistics, each from the program's start.
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// Product ID of Varya's card, used to mark her paid and to look her up in Purchases and in
        /// the saved "Progress" string.
        /// </summary>
        private const string Varvara = "com.fenbemex.patrolquest.varvara";

        /// <summary>
        /// xUnit makes a new instance of the class for each test, so this reset runs before every
        /// test.
        /// </summary>
        public StoreTests()
        {
            IAPManager.ResetForTest();
        }

        /// <summary>
        /// Runs after each test and clears the paid marks again, so a product marked in one test is
        /// not owned in the next.
        /// </summary>
        public void Dispose() => IAPManager.ResetForTest();

        // A second start (with the given progress saved): the main menu with the map and market windows.
        private static void BootToMap(PlayerProgress progress = null)
        {
            // The progress is handed to BootSaved as given; the wait allows up to 30 seconds for
            // the map window.
            Game.BootSaved(progress);
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map window");
            // The extra second lets the map and market windows settle before anything is clicked.
            Game.Run(1f);
        }

        /// <summary>
        /// Shorthand so every click in the class goes through Game.Click.
        /// </summary>
        private static void Click(Component c) => Game.Click(c);

        // Holds the symbol the gate asks for (right) or another one, long enough to pass.
        private static void AnswerGate(bool right)
        {
            // Fails after 5 seconds if the gate never opens.
            Game.RunUntil(() => Game.Find<ParentalControlWindow>() != null, 5f, "the parental gate");
            Game.GateSymbol(right).OnPointerDown(new PointerEventData());
            // Three seconds covers the time the symbol must be held for the gate to accept or
            // refuse it.
            Game.Run(3f);
        }

        /// <summary>
        /// Each step is null-conditional, so the result is null rather than an exception when no
        /// popup, block or Text is on screen.
        /// </summary>
        private static string PopUpText() => Game.Find<MessagePopUp>()?.GetComponentInChildren<MessageBlock>()?.GetComponentInChildren<Text>()?.text;

        private static ShopWindow OpenShop()
        {
            // The main menu's buy-all button opens the shop on its general page, not on a girl's
            // card.
            Click(Game.Find<MainMenuBuyAllController>());
            Game.Run(0.5f);
            return Game.Find<ShopWindow>();
        }

        // Level 5 takes a second girl: a swipe turns character selection's carousel to the free slot, Varya's card dragged
        // down into it, and her LockedGirl button opens the shop on her card.
        private static ShopWindow OpenShopOnVarya()
        {
            // With tasks 1 and 2 done, the map offers level 5; First throws if no map task has a
            // current task of that level.
            BootToMap(progress: new PlayerProgress { TaskIdComplete = { 1, 2 } });
            Game.Run(2f);
            Click(Game.Find<MapWindow>().GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null && t.CurrentTask.LevelID == 5));
            Game.RunUntil(() => Game.Find<CharacterSelectionWindow>() != null, 10f, "character selection");
            Game.Run(1.5f);
            var selection = Game.Find<CharacterSelectionWindow>();
            var swipe = selection.GetComponentInChildren<CharacterSelectionSwipeController>();
            // Dragging from x 1200 to x 600 is a 600-pixel leftward swipe that turns the carousel
            // to the free slot.
            swipe.OnBeginDrag(new PointerEventData { position = new Vector2(1200, 500) });
            swipe.OnEndDrag(new PointerEventData { position = new Vector2(600, 500) });
            Game.Run(1.5f);
            var varya = selection.GetComponentsInChildren<SelectCharacterButtonController>().Single(c => c.CharacterType == CharacterTypes.Varya);
            // Varya's card moves 200 pixels down (y 300 to 100), into the slot the swipe brought
            // up.
            varya.OnBeginDrag(new PointerEventData { position = new Vector2(100, 300) });
            varya.OnEndDrag(new PointerEventData { position = new Vector2(100, 100) });
            Game.Run(1.5f);
            // Single throws unless exactly one skin button is named LockedGirl; that button opens
            // the shop on Varya's card.
            Click(selection.GetComponentsInChildren<SkinChangeButtonController>().Single(b => b.name == "LockedGirl"));
            Game.Run(0.5f);
            return Game.Find<ShopWindow>();
        }

        /// <summary>
        /// includeInactive is true so the button is found even while its object is hidden.
        /// </summary>
        private static PurchaseButtonController BuyButton(ShopWindow shop, string card) =>
            shop.transform.Find(card).GetComponentInChildren<PurchaseButtonController>(true);

        /// <summary>
        /// Resolved on every access, so after a reboot it returns the PersistentData the new start
        /// bound.
        /// </summary>
        private static PersistentData Data => ExtendedSceneObject.Builder.Resolve<PersistentData>();

        [Fact]
        public void UnpaidPurchaseThroughTheGateLeavesTheGirlLocked()
        {
            var shop = OpenShopOnVarya();
            var buy = BuyButton(shop, "VaryaCard");
            Assert.False(buy.IsPurchased);
            // Nothing is marked paid here, so passing the gate still ends in the cancel message
            // and no change to progress.
            Click(buy);
            AnswerGate(true);
            Assert.Equal(Localization.Get("SHOP_BUY_CANCEL"), PopUpText());
            Assert.DoesNotContain(CharacterTypes.Varya, Data.Progress.AvailableCharacters);
            Assert.Empty(Data.Progress.Purchases);
            Assert.False(buy.IsPurchased);
        }

        // The bundle on Varya's page: every girl and skin pack, reported as her offer.
        [Fact]
        public void PaidPurchaseGrantsTheGirlAndHerSkinsSavesAndShowsSuccess()
        {
            var shop = OpenShopOnVarya();
            var bundle = BuyButton(shop, "BuyAllAndGirl");
            // The bundle's product ID is checked first, since the offer event below reports its
            // short form.
            Assert.Equal("com.fenbemex.patrolquest.all_4", bundle.PurchaseID);
            // The saved string lacks Varvara before the purchase, so finding it at the end shows
            // the purchase was written to PlayerPrefs.
            Assert.DoesNotContain(Varvara, PlayerPrefs.GetString("Progress"));
            Click(bundle);
            // The mark falls between the click and the gate's answer; the purchase is settled only
            // after the gate is passed.
            IAPManager.Instance.MarkPaidForTest(bundle.PurchaseID);
            AnswerGate(true);
            Assert.Equal(Localization.Get("SHOP_PURCHASE_SUCCESS"), PopUpText());
            // Distinct keeps a repeated entry from counting twice, so this requires four different
            // characters.
            Assert.Equal(4, Data.Progress.AvailableCharacters.Distinct().Count());
            Assert.Contains(Varvara, Data.Progress.Purchases);
            Assert.Contains("com.fenbemex.patrolquest.clothes_01", Data.Progress.Purchases);
            Assert.Contains("clothes_01", Data.Progress.SkinsData[CharacterTypes.Varya]);
            Assert.Contains("clothes_02", Data.Progress.SkinsData[CharacterTypes.Sneshka]);
            Assert.True(bundle.IsPurchased);
            // Buying the bundle also marks each single card it contains as purchased.
            Assert.True(BuyButton(shop, "VaryaCard").IsPurchased && BuyButton(shop, "SnejkaCard").IsPurchased);
            Assert.Contains(Varvara, PlayerPrefs.GetString("Progress"));
            // The AppMetrica event carries the bundle's short ID and the Varya offer as its place.
            Assert.Contains("InApp_INSPECTION_all_4 {ID: all_4, Place: Offer_Varja}", AppMetrica.Events);
        }

        [Fact]
        public void LeavingTheGateOrAWrongSymbolCancelsThePurchase()
        {
            var buy = BuyButton(OpenShopOnVarya(), "VaryaCard");
            Click(buy);
            Game.RunUntil(() => Game.Find<ParentalControlWindow>() != null, 5f, "the parental gate");
            // The gate's exit button closes it; the purchase is cancelled and its popup has to be
            // dismissed with yes before trying again.
            Click(Game.Find<ParentalControlWindow>().GetComponentInChildren<ParentalControlWindowExitButtonController>());
            Game.Run(1f);
            Assert.Null(Game.Find<ParentalControlWindow>());
            Assert.Equal(Localization.Get("SHOP_BUY_CANCEL"), PopUpText());
            Click(Game.Find<MessagePopUp>().GetComponentInChildren<YesButton>());
            Game.Run(0.5f);
            Click(buy);
            // The product is paid this time, so the wrong symbol alone causes the second cancel.
            IAPManager.Instance.MarkPaidForTest(Varvara);
            AnswerGate(false);
            Assert.Equal(Localization.Get("SHOP_BUY_CANCEL"), PopUpText());
            Assert.DoesNotContain(CharacterTypes.Varya, Data.Progress.AvailableCharacters);
        }

        [Fact]
        public void ProductsOwnedInTheStoreAreAwardedAtStart()
        {
            // Marked before the boot, so the store reports Sneshka as already owned and she is
            // awarded at start, with no shop or gate.
            IAPManager.Instance.MarkPaidForTest("com.fenbemex.patrolquest.snejka");
            BootToMap();
            Assert.Contains(CharacterTypes.Sneshka, Data.Progress.AvailableCharacters);
            Assert.True(BuyButton(OpenShop(), "SnejkaCard").IsPurchased);
        }

        // Answers the message popup on screen with its yes or no button.
        private static void Answer(bool yes)
        {
            // The cast to Component lets the conditional pick between the two different button
            // types.
            var block = Game.Find<MessagePopUp>().GetComponentInChildren<YesNoButtonBlock>();
            Click(yes ? (Component)block.GetComponentInChildren<YesButton>() : block.GetComponentInChildren<NoButton>());
            Game.Run(0.5f);
        }

        // A second start after a finished task, when the rating request is due.
        private static void BootWithRatingDue()
        {
            // A finished task together with IsRatingRequestReady makes the prompt due at the map;
            // the wait allows 30 seconds for it.
            BootToMap(progress: new PlayerProgress { TaskIdComplete = { 1 }, IsRatingRequestReady = true });
            Game.RunUntil(() => Game.Find<MessagePopUp>() != null, 30f, "the rating prompt");
        }

        [Fact]
        public void RatingPromptWhenDueLeadsToTheStoreAndNeverShowsAgain()
        {
            BootWithRatingDue();
            // Yes to the first question leads to the second, and yes to that opens the game's
            // store page.
            Assert.Equal(Localization.Get("Вам нравится наша игра?"), PopUpText());
            Answer(true);
            Assert.Equal(Localization.Get("Поставьте, пожалуйста, нам оценку!"), PopUpText());
            Answer(true);
            Assert.Contains("market://details?id=com.fenbemex.patrolquest", Engine.OpenedUrls);
            // keepData reboots with the data the answers saved; no popup once the map settles
            // shows the prompt stays off.
            Game.Boot(keepData: true);
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map window");
            Game.Run(1f);
            Assert.Null(Game.Find<MessagePopUp>());
        }

        [Fact]
        public void StatisticsReachTheAnalyticsServices()
        {
            // The event lists carry over between tests, so they are emptied first and the checks
            // see only this run.
            AppMetrica.Events.Clear();
            GameAnalytics.Events.Clear();
            GoogleAnalyticsV3.Events.Clear();
            BootToMap();
            OpenShop();
            Assert.Contains("screen MainMenu Scene", GoogleAnalyticsV3.Events);
            Assert.Contains(AppMetrica.Events, e => e.StartsWith("REGISTRATION"));
            Assert.Contains(AppMetrica.Events, e => e.StartsWith("SCREEN_CHANGE") && e.Contains("Shop"));
            Assert.Contains(GameAnalytics.Events, e => e.StartsWith("SCREEN_CHANGE:Shop"));
        }

        [Fact]
        public void MarketShowsTheServersShowcaseAndItsLinkOpensTheStore()
        {
            // The servers start before the boot so the market can fetch its showcase at start.
            Game.StartServers();
            BootToMap();
            var market = Game.Find<MarketWindow>();
            // At least one market button's animator has its "show" flag set.
            Assert.Contains(market.GetComponentsInChildren<Animator>(), a => a.GetBool("show"));
            Click(market.transform.Find("Apps"));
            Game.RunUntil(() => Game.Find<UniWebView>()?.IsShown == true, 10f, "the market web view");
            // The web view loads a local copy of the page saved under persistentDataPath, Market,
            // en; backslashes are turned into slashes so the file URL compares the same on every
            // system.
            var page = Path.Combine(Application.persistentDataPath, "Market", "en", "index.html");
            Assert.Equal("file://" + page, Game.Find<UniWebView>().url.Replace('\\', '/'));
            // The page opens once every file of the list is saved.
            Assert.Contains("class=\"en\"", File.ReadAllText(page));
            // The page's stylesheet is saved next to it.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(page), "style.css")));
            // Following a uniwebview link turns its host into a store details ID.
            Game.Find<UniWebView>().FollowLink("uniwebview://com.example.showcase");
            Assert.Contains("market://details?id=com.example.showcase", Engine.OpenedUrls);
            Click(market.transform.Find("Showcase"));
            // The Showcase button adds a referrer whose utm parameters are URL-encoded (%3D is '='
            // and %26 is '&').
            Assert.Contains("market://details?id=com.example.showcase&referrer=utm_source%3Dingame%26utm_campaign%3Dshowcase", Engine.OpenedUrls);
        }

        // The banner system has its config and metadata from the server stand-in and the picture in its cache.
        private static BannerManager BootWithBannerReady()
        {
            // The banner system is ready once the picture cache folder exists and holds at least
            // one file.
            Game.StartServers();
            BootToMap();
            var cache = Path.Combine(Application.temporaryCachePath, "normeno_pictures");
            Game.RunUntil(() => Directory.Exists(cache) && Directory.GetFiles(cache).Length > 0, 10f, "the banner picture");
            return Game.Find<BannerManager>();
        }

        // Leaving the options shows a banner.
        [Fact]
        public void WithNoAdTheNormeNoBannerShowsAndItsTapOpensItsPage()
        {
            BootWithBannerReady();
            // BannerManager's Start hands the Android zone to the NormeNo its prefab holds.
            Assert.Same(NormeNoMain.Instance, Game.Find<NormeNoMain>());
            // The banner's picture is cached under its own file name.
            Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "normeno_pictures", "banner1.png")));
            // The show interval of 10 comes from the server's config; 0 is the default if it was
            // never saved.
            Assert.Equal(10, PlayerPrefs.GetInt("normeno.show_banner_interval", 0));
            // Options sit behind the parental gate; the back button inside them leads out and
            // brings up the banner.
            Click(Game.Find<MainMenuOptionsButtonController>());
            AnswerGate(true);
            Game.RunUntil(() => Game.Find<OptionsWindow>() != null, 3f, "the options window");
            Click(Game.Find<OptionsWindow>().GetComponentInChildren<MainMenuUIController>(true).GetComponentInChildren<MainMenuBackButtonController>());
            // Waits until the banner's RawImage has its texture and the options window is gone.
            Game.RunUntil(() => Game.Find<BannerView>()?.GetComponentInChildren<RawImage>().texture != null && Game.Find<OptionsWindow>() == null, 5f, "the banner picture on screen, the options gone");
            Assert.Contains(AppMetrica.Events, e => e.StartsWith("SCREEN_CHANGE") && e.Contains("Banner"));
            // Showing the banner writes its show counters to PlayerPrefs.
            Assert.StartsWith("{1:", PlayerPrefs.GetString("normeno.show_counters"));
            // Tapping the picture opens the banner's page and closes the banner.
            Click(Game.Find<BannerView>().transform.Find("Picture"));
            Game.Run(0.5f);
            Assert.Contains("http://studio.example/showcase/", Engine.OpenedUrls);
            Assert.Null(Game.Find<BannerView>());
        }

        // Sneshka's skin pack owned at the start, then Varya bought on her page: the bundle on it is left one item.
        [Fact]
        public void OwnedItemsCannotBeBoughtAgainAndABundleWithOneItemLeftIsWithdrawn()
        {
            // Sneshka's skin pack is owned from the start, yet the bundle is still offered while
            // the other items are not owned.
            IAPManager.Instance.MarkPaidForTest("com.fenbemex.patrolquest.clothes_02");
            var shop = OpenShopOnVarya();
            var varya = BuyButton(shop, "VaryaCard");
            Assert.True(BuyButton(shop, "BuyAllAndGirl").gameObject.activeSelf);
            Click(varya);
            IAPManager.Instance.MarkPaidForTest(Varvara);
            AnswerGate(true);
            // Yes dismisses the success popup before the shop is checked.
            Click(Game.Find<MessagePopUp>().GetComponentInChildren<YesButton>());
            Game.Run(0.5f);
            // Varya's card is bought while Sneshka's card stays unbought, and the bundle's object
            // is now hidden.
            Assert.True(varya.IsPurchased);
            Assert.False(BuyButton(shop, "SnejkaCard").IsPurchased);
            Assert.False(BuyButton(shop, "BuyAllAndGirl").gameObject.activeSelf);
            // A click on a card already owned opens no gate.
            Click(varya);
            Game.Run(1f);
            Assert.Null(Game.Find<ParentalControlWindow>());
        }

        // From the map's task to character selection, then its promocode button; the code is typed and sent.
        private static void SendPromocode(string code)
        {
            // The promocode server has to be running before the boot for the code to be checked.
            Game.StartServers();
            BootToMap(progress: new PlayerProgress { TaskIdComplete = { 1 } });
            Game.Run(2f);
            // First throws if the map shows no task with a current task.
            var task = Game.Find<MapWindow>().GetComponentsInChildren<MapTask>().First(t => t.CurrentTask != null);
            Click(task);
            Game.RunUntil(() => Game.Find<CharacterSelectionWindow>() != null, 10f, "character selection");
            Game.Run(1f);
            Click(Game.Find<CharacterSelectionWindow>().GetComponentInChildren<OpenPromocodesButton>(true));
            Game.Run(0.5f);
            var window = Game.Find<PromocodeInputWindow>();
            var input = window.GetComponentInChildren<InputField>(true);
            var ok = window.transform.Find("InputBlock/Ok");
            // Fifteen characters is one short of both 16-character codes used here, so Ok stays
            // hidden; Substring throws for a code under 15 characters.
            input.text = code.Substring(0, 15);
            Assert.False(ok.gameObject.activeSelf);
            // The field turns the lowercase text plus " !" back into the code exactly, so case is
            // raised and the space and '!' are dropped.
            input.text = code.ToLowerInvariant() + " !";
            Assert.Equal(code, input.text);
            Assert.True(ok.gameObject.activeSelf);
            Click(ok);
            // Either an error popup or the OkButtonBlock coming up counts as the server's answer.
            Game.RunUntilAnswered(() => Game.Find<MessagePopUp>() != null || window.transform.Find("OkButtonBlock").gameObject.activeSelf, "the server's answer");
        }

        [Fact]
        public void KnownPromocodeUnlocksTheSecretSkin()
        {
            SendPromocode("PATROLQUEST2017A");
            // Success shows no popup, and the secret skin is granted without any purchase entry.
            Assert.Null(Game.Find<MessagePopUp>());
            Assert.True(Data.Progress.SecretSkinAvalible);
            Assert.Contains("clothes_03", Data.Progress.SkinsData[CharacterTypes.Varya]);
            Assert.DoesNotContain(Data.Progress.Purchases, p => p.Contains("clothes_03"));
        }

        [Fact]
        public void UnknownPromocodeShowsTheError()
        {
            SendPromocode("NOSUCHCODE000000");
            // The server refuses the code; the secret skin stays locked.
            Assert.Equal(Localization.Get("PROMOCODES_ERROR2"), PopUpText());
            Assert.False(Data.Progress.SecretSkinAvalible);
        }

        [Fact]
        public void RatingPromptAnsweredNoAsksForFeedbackByMailAndStops()
        {
            BootWithRatingDue();
            // No to the first question leads to a request for feedback; yes to that opens a mail
            // link.
            Answer(false);
            Assert.Equal(Localization.Get("Расскажите, пожалуйста, нам, что вы думаете об игре."), PopUpText());
            Answer(true);
            Assert.Contains("mailto:support@helpdesk.example", Engine.OpenedUrls);
            // GetBool's default is true, so false here shows that "ReviewShow" was saved as false.
            Assert.False(Data.GetBool("ReviewShow", true));
        }

        [Fact]
        public void MarketButtonsRotateInRussianOnTheirTimer()
        {
            // Frame time and language are saved first and restored in finally, so other tests keep
            // English and the usual frame length.
            var frameTime = Engine.FrameTime;
            // With Russian as the system language, the market's buttons rotate on a timer.
            Application.systemLanguage = SystemLanguage.Russian;
            try
            {
                BootToMap();
                var buttons = Game.Find<MarketWindow>().GetComponentsInChildren<Animator>();
                Assert.True(buttons[0].GetBool("show"));
                // Eleven 60-second frames move game time on by 660 seconds, enough for the timer
                // to switch from the first button to the second.
                Engine.FrameTime = 60f;
                Engine.RunFrames(11);
                Assert.False(buttons[0].GetBool("show"));
                Assert.True(buttons[1].GetBool("show"));
                // The index of the button now shown, 1, is saved in PlayerPrefs.
                Assert.Equal(1, PlayerPrefs.GetInt("AppsMultBtn"));
            }
            finally
            {
                Application.systemLanguage = SystemLanguage.English;
                Engine.FrameTime = frameTime;
            }
        }
    }
}
