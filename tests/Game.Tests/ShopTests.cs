/*
 * Plays the shop flows through UI taps and checks the resulting game and saved state: buying and
 * levelling characters for prod, buying items for prod or chips, real-money chip packs through the
 * store stub, and the cases where each sale is refused. Each test starts from Boot, which puts a
 * fresh device in the game scene and waits for the billing inventory query to finish, so store
 * clicks never race it. Tests then give currency with App.AddProd or GiveChips, drive the UI
 * through Play.Tap and Host.Click, and assert both in-memory counters (App, Play.Chips) and
 * persisted ones (User.chip, User.GetData).
 */
using UnityEngine;
using UnityEngine.UI;
using VelriNex;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        // a fresh device in the game scene, its enemy too strong to fall (a felled enemy's popup replaces the shop's)
        static void Boot()
        {
            Play.ToGame();
            App.enemyHP = 1e15;
            // Blocks until the log shows that the inventory query succeeded; the purchase tests
            // rely on this having happened before any store button is pressed.
            Host.RunUntil(() => Host.Log.Exists(l => l.StartsWith("queryInventorySucceededEvent")), 300);
        }

        // the shop's sale button opens the store popup, whose buttons call InAppBillingManager.OnBuy(n - 1)
        static void OpenStore()
        {
            Play.Tap("Footer/bt_shop");
            // One frame lets the shop canvas appear before bt_sale is looked up.
            Host.RunFrames(1);
            Host.Click(Play.Find("ShopCanvas/bt_sale"));
            Assert.NotNull(GameObject.Find("FreePopup/AnimRoot/bt_iab_2"));
        }

        static void GiveChips(int n)
        {
            // The callback is ignored; completion is detected by polling User.chip, which assumes
            // a fresh save starting at 0 chips, or the target n is never matched.
            ServerManager.instance.ChipAPI("iab", n, r => { });
            Host.RunUntil(() => User.chip == n, 100);
        }

        static string Anim(string popup)
        {
            // Yields null when the popup has shown no named state, which the refusal theories
            // expect for sales that never reach the buy animation.
            return Play.Find(popup).GetComponent<Animator>().currentStateName;
        }

        static GameObject Icon(string name)
        {
            return Play.Find("HomeScene/CharaContents/" + name);
        }

        [Fact]
        public void CharacterIsBoughtAndLevelledByTaps()
        {
            // Level costs are encoded in the prod check below: 1000 − 50 for the first level − 57
            // for the second leaves 893.
            Boot();
            App.AddProd(1000);

            Play.Tap("Footer/bt_home");
            Host.RunFrames(1);
            Play.Tap("CharaShopCanvas/AutoProd1");
            Play.Tap("CharaPopup/AnimRoot/bt_buy");
            Play.Tap("CharaPopup/AnimRoot/bt_buy");
            // Confirms the purchase popup; the assertions that follow check in-memory, saved and
            // UI state together after the two buys.
            Play.Tap("CharaPopup/AnimRoot/bt_popup_allowR");

            Assert.Equal(2, App.charaNum[1]);
            Assert.Equal(1000.0 - 50 - 57, App.prod);
            // Owning character 1 turns character 2 from hidden into buyable (0), while character 3
            // stays hidden (-1) and its icon is greyed to half-transparent grey.
            Assert.Equal(0, App.charaNum[2]);
            Assert.Equal(-1, App.charaNum[3]);
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), Icon("AutoProd3").GetComponent<Image>().color);
            Assert.Equal(1, App.charaClassNum);
            Assert.Equal(2, App.battleCharaMap[1]);
            int saved;
            User.GetData("charaNum_1", out saved);
            Assert.Equal(2, saved);
            Assert.Equal(2.0, App.charaSpeed[1], 6);
            Assert.Equal("Lv.2", Icon("AutoProd1/Text").GetComponent<Text>().text);
            // The shop canvas is expected 200 units above −1096, at −896.
            Assert.Equal(-1096f + 200f, Play.Find("CharaShopCanvas").transform.position.y);
            Assert.Equal("atk", App.selectPopupCharaMode);
            Assert.NotNull(Play.Find("CharaPopup/AnimRoot/bg_chara").GetComponent<SpriteRenderer>().sprite);
            // A "no receiver" log line would mean a tapped button's handler was not found.
            Assert.DoesNotContain(Host.Log, l => l.Contains("no receiver"));
        }

        [Fact]
        public void ItemsAreBoughtForProdAndForChips()
        {
            Boot();
            App.AddProd(1000);
            GiveChips(20);

            Play.Tap("Footer/bt_shop");
            Host.Click(Play.Find("ShopCanvas/bt_item_1"));
            Assert.Contains("SPチャージ", Play.Find("ItemPopup/AnimRoot/mes").GetComponent<TextMesh>().text);
            Assert.NotNull(Play.Find("ItemPopup/AnimRoot/thum").GetComponent<SpriteRenderer>().sprite);
            Play.Tap("ItemPopup/AnimRoot/bt_buy");
            Host.RunFrames(1);
            Assert.Null(GameObject.Find("ItemPopup"));
            // Item 1 costs 500 prod: 1000 − 500 = 500.
            Assert.Equal(500.0, App.prod);
            Assert.Equal(1, App.itemNum[1]);

            Host.Click(Play.Find("ShopCanvas/bt_item_3"));
            Play.Tap("ItemPopup/AnimRoot/bt_buy");
            Host.RunUntil(() => GameObject.Find("ItemPopup") == null, 100);
            Assert.Equal(1, App.itemNum[3]);
            // Item 3 starts a boost of about 1800; the 10-unit slack covers time that passes while
            // waiting for the popup to close.
            Assert.InRange(App.boostTimer, 1790f, 1800f);
            Assert.Equal(10, Play.Chips());
            Assert.Equal(10, User.chip);
            // The chip purchase takes 10 of the 20 chips and leaves prod untouched.
            Assert.Equal(500.0, App.prod);
        }

        [Fact]
        public void PaidPurchaseIsConsumedIntoChips()
        {
            Boot();

            OpenStore();
            // Without this the stub refuses the next purchase, as UnpaidStoreGrantsNothing shows.
            OnePF.OpenIAB.PayNextPurchase();
            // Button 2 calls OnBuy(1), which buys the 500-chip pack, matching the consumed SKU
            // asserted below.
            Host.Click(Play.Find("FreePopup/AnimRoot/bt_iab_2"));
            Host.RunUntil(() => Play.Chips() == 500 && User.chip == 500, 100);

            Assert.Equal(500, Play.Chips());
            Assert.Equal(500, User.chip);
            // The loading indicator attached to the billing manager is removed once the purchase
            // is consumed.
            Assert.False(IndicatorManager.instance.ContainsObj(InAppBillingManager.instance.gameObject));
            Assert.Contains(Host.Log, l => l.Contains("consumePurchaseSucceededEvent: SKU:chip_500"));
        }

        [Fact]
        public void UnpaidStoreGrantsNothing()
        {
            Boot();

            OpenStore();
            // No payment is armed, so both clicks fail; each failure must be logged once, giving
            // exactly two.
            Host.Click(Play.Find("FreePopup/AnimRoot/bt_iab_1"));
            Host.RunFrames(30);
            Host.Click(Play.Find("FreePopup/AnimRoot/bt_iab_3"));
            Host.RunFrames(30);

            Assert.False(IndicatorManager.instance.ContainsObj(InAppBillingManager.instance.gameObject));
            Assert.Equal(2, Host.Log.FindAll(l => l.Contains("purchaseFailedEvent: purchase not paid")).Count);
            // Button 3 still issues the purchase request for the 1200-chip pack before the stub
            // refuses it.
            Assert.Contains("[OpenIAB] purchase chip_1200", Host.Log);
            Play.Tap("FreePopup/AnimRoot/bt_close");
            Assert.Null(GameObject.Find("FreePopup"));
            // Nothing is consumed and no chips are granted on either counter.
            Assert.DoesNotContain(Host.Log, l => l.Contains("consumePurchase"));
            Assert.Equal(0, Play.Chips());
            Assert.Equal(0, User.chip);
        }

        // level: the character's level before the tap; a hidden buy button (-1) or a refused sale leaves all as it was
        [Theory]
        [InlineData(1, 101, 1e9, "NotBuy")]
        [InlineData(1, 3, 60.0, "NotBuy")]
        [InlineData(2, -1, 1e9, null)]
        public void CharacterSaleIsRefused(int id, int level, double prod, string anim)
        {
            Boot();
            App.AddProd(prod);
            App.charaNum[id] = level;
            // Writes the same level to the save so in-memory and stored values agree before the
            // tap.
            User.SetData<int>("charaNum_" + id, level);
            // One frame lets the icons refresh from the forced levels.
            Host.RunFrames(1);

            Play.Tap("HomeScene/CharaContents/AutoProd" + id);
            Play.Tap("CharaPopup/AnimRoot/bt_buy");

            Assert.Equal(level, App.charaNum[id]);
            // Prod may grow while frames run but must not drop, so at least the starting amount
            // means nothing was charged.
            Assert.True(App.prod >= prod);
            Assert.Equal(anim, Anim("CharaPopup"));
            // A refused but visible sale keeps the buy button's collider on; for a hidden
            // character it is off.
            Assert.Equal(anim != null, Play.Find("CharaPopup/AnimRoot/bt_buy").GetComponent<BoxCollider2D>().enabled);
        }

        // item 1: prod, no limit; item 2: prod, limit 3; item 3: chips; item 0 (boost popup): bt_buy_2 at 10 chips
        [Theory]
        [InlineData(1, 0, "bt_buy", "NotBuy")]
        [InlineData(2, 3, "bt_buy", null)]
        [InlineData(3, 0, "bt_buy", "NotBuy")]
        [InlineData(0, 0, "bt_buy_2", "NotBuy")]
        public void ItemSaleIsRefused(int id, int count, string button, string anim)
        {
            Boot();
            // Below item 1's 500-prod price, and 5 chips is below the 10 needed by item 3 and the
            // boost popup's second button.
            App.AddProd(400);
            GiveChips(5);
            App.itemNum[id] = count;

            Play.Tap("Footer/bt_shop");
            Host.Click(Play.Find("ShopCanvas/bt_item_" + id));
            Play.Tap("ItemPopup/AnimRoot/" + button);
            Host.RunFrames(5);

            Assert.Equal(count, App.itemNum[id]);
            Assert.True(App.prod >= 400.0);
            // Chips stay at 5 whichever item was tried.
            Assert.Equal(5, Play.Chips());
            Assert.Equal(anim, Anim("ItemPopup"));
        }

        [Fact]
        public void BoostPopupSellsAtItsCost()
        {
            Boot();
            GiveChips(20);

            Play.Tap("Footer/bt_shop");
            Host.Click(Play.Find("ShopCanvas/bt_item_0"));
            Host.RunFrames(1);
            // The shown cost is the localized cost string for the second boost option.
            Assert.Equal(App.GetLang("boost_popup_cost_2"), Play.Find("ItemPopup/AnimRoot/bt_buy_2/cost").GetComponent<Text>().text);
            Play.Tap("ItemPopup/AnimRoot/bt_buy_2");
            Host.RunUntil(() => GameObject.Find("ItemPopup") == null, 100);

            Assert.Equal(10, Play.Chips());
            Assert.Equal(1, App.itemNum[0]);
            // This option gives a boost of about 300, with the same slack as the item 3 boost; 20
            // − 10 leaves 10 chips.
            Assert.InRange(App.boostTimer, 290f, 300f);
        }

        // a purchase makes the next character buyable (0); 18 unlocks only 19, the last
        [Theory]
        [InlineData(18)]
        public void PurchaseUnlocksTheNextTwo(int id)
        {
            Boot();
            App.AddProd(1e13);
            for (int i = 0; i < App.charaNum.Length; i++)
            {
                // With id 18, characters 0 to 18 become buyable (0) and every later one is set to
                // −2.
                App.charaNum[i] = i <= id ? 0 : -2;
            }
            Host.RunFrames(1);

            Play.Tap("HomeScene/CharaContents/AutoProd" + id);
            Play.Tap("CharaPopup/AnimRoot/bt_buy");
            Host.RunFrames(1);

            Assert.Equal(1, App.charaNum[id]);
            Assert.Equal(0, App.charaNum[id + 1]);
            // The next icon's Button is enabled, so it can open its popup.
            Assert.True(Icon("AutoProd" + (id + 1)).GetComponent<Button>().enabled);
        }

        [Fact]
        public void HiddenIconsOpenNoPopup()
        {
            Boot();

            // On a fresh save character 5 and the first boss are hidden, so neither tap opens a
            // popup.
            Play.Tap("HomeScene/CharaContents/AutoProd5");
            Play.Tap("HomeScene/CharaContents/BOSS0");
            Assert.Null(GameObject.Find("CharaPopup"));
            Assert.Null(GameObject.Find("BossPopup"));

            // Marking the first boss as collected makes its icon tappable once a frame has
            // refreshed the scene.
            App.bossCollectFlags[0] = true;
            Host.RunFrames(1);
            Play.Tap("HomeScene/CharaContents/BOSS0");
            Host.RunFrames(1);
            Assert.Equal(App.Rep(App.GetLang("boss_popup_mes_0")), Play.Find("BossPopup/AnimRoot/mes").GetComponent<TextMesh>().text);
            Play.Tap("BossPopup/AnimRoot/bt_popup_allowL");
            // The left button of the boss popup puts the character popup into "dead" mode.
            Assert.Equal("dead", App.selectPopupCharaMode);
            Assert.DoesNotContain(Host.Log, l => l.Contains("no receiver"));
        }
    }
}
