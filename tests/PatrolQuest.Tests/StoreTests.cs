using System;
using System.Linq;
using DRARITEC.IAP;
using DRARITEC.PatrolQuest.Assets.Scripts;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement;
using DRARITEC.PatrolQuest.Assets.Scripts.PlayerData;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.MainMenu;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Map;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.ParentalControl;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.PopUp.Message.Blocks;
using DRARITEC.PatrolQuest.Assets.Scripts.Managers.UIManagement.Controllers.Shop;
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
        private const string Varvara = "com.fenbemex.patrolquest.varvara";

        public StoreTests()
        {
            IAPManager.ResetForTest();
            var w = new System.IO.StreamWriter("/tmp/store/probe.log") { AutoFlush = true };
            Console.SetOut(w);
        }

        public void Dispose() => IAPManager.ResetForTest();

        // A second start: the main menu with the map and market windows.
        private static void BootToMap()
        {
            Game.Boot();
            PlayerPrefs.SetInt("IsFirstStart", 1);
            Game.RunUntil(() => Game.Find<MapWindow>() != null, 30f, "the map window");
            Game.Run(1f);
        }

        private static void Click(Component c) => c.GetComponent<Button>().onClick.Invoke();

        // Holds the symbol the gate asks for (right) or another one, long enough to pass.
        private static void AnswerGate(bool right)
        {
            Game.RunUntil(() => Game.Find<ParentalControlWindow>() != null, 5f, "the parental gate");
            var gate = Game.Find<ParentalControlWindow>();
            var asked = gate.GetComponentInChildren<UITextLocalizationSetter>().LocalizationKey;
            var symbol = gate.GetComponentsInChildren<ParentalControlWindowButtonController>()
                .First(b => asked.EndsWith(b.SymbolType.ToString().ToUpperInvariant()) == right);
            symbol.OnPointerDown(new PointerEventData());
            Game.Run(3f);
        }

        private static string PopUpText() => Game.Find<MessagePopUp>()?.GetComponentInChildren<MessageBlock>()?.GetComponentInChildren<Text>()?.text;

        private static ShopWindow OpenShop()
        {
            Click(Game.Find<MainMenuBuyAllController>());
            Game.Run(0.5f);
            return Game.Find<ShopWindow>();
        }

        private static PurchaseButtonController BuyButton(ShopWindow shop, string card) =>
            shop.transform.Find(card).GetComponentInChildren<PurchaseButtonController>(true);

        private static PersistentData Data => ExtendedSceneObject.Builder.Resolve<PersistentData>();

        [Fact]
        public void UnpaidPurchaseThroughTheGateLeavesTheGirlLocked()
        {
            BootToMap();
            var shop = OpenShop();
            var buy = BuyButton(shop, "VaryaCard");
            Assert.False(buy.IsPurchased);
            Click(buy);
            AnswerGate(true);
            Assert.Equal(Localization.Get("SHOP_BUY_CANCEL"), PopUpText());
            Assert.DoesNotContain(CharacterTypes.Varya, Data.Progress.AvailableCharacters);
            Assert.Empty(Data.Progress.Purchases);
            Assert.False(buy.IsPurchased);
        }

        [Fact]
        public void PaidPurchaseGrantsTheGirlAndHerSkinsSavesAndShowsSuccess()
        {
            BootToMap();
            var shop = OpenShop();
            var buy = BuyButton(shop, "VaryaCard");
            Click(buy);
            IAPManager.Instance.MarkPaidForTest(Varvara);
            AnswerGate(true);
            Assert.Equal(Localization.Get("SHOP_PURCHASE_SUCCESS"), PopUpText());
            Assert.Contains(CharacterTypes.Varya, Data.Progress.AvailableCharacters);
            Assert.Contains(Varvara, Data.Progress.Purchases);
            Assert.Contains("com.fenbemex.patrolquest.clothes_1", Data.Progress.Purchases);
            Assert.Contains("clothes_1", Data.Progress.SkinsData[CharacterTypes.Varya][1]);
            Assert.True(buy.IsPurchased);
            Assert.Contains("Varya", PlayerPrefs.GetString("Progress"));
        }

        [Fact]
        public void WrongSymbolAtTheGateCancelsAPaidPurchase()
        {
            BootToMap();
            Click(BuyButton(OpenShop(), "VaryaCard"));
            IAPManager.Instance.MarkPaidForTest(Varvara);
            AnswerGate(false);
            Assert.Equal(Localization.Get("SHOP_BUY_CANCEL"), PopUpText());
            Assert.DoesNotContain(CharacterTypes.Varya, Data.Progress.AvailableCharacters);
        }

        [Fact]
        public void ProductsOwnedInTheStoreAreAwardedAtStart()
        {
            IAPManager.Instance.MarkPaidForTest("com.fenbemex.patrolquest.snejka");
            BootToMap();
            Assert.Contains(CharacterTypes.Sneshka, Data.Progress.AvailableCharacters);
            Assert.True(BuyButton(OpenShop(), "SnejkaCard").IsPurchased);
        }
    }
}
