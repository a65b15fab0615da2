/*
 * Drives the game's UI flows from a freshly started scene: pausing, restarting and aborting a
 * level, buying the tip path with crystals or an advert, the crystal shop's adverts and payments,
 * view history with overlays, and refused adverts. Each test calls view and controller methods
 * directly instead of clicking, then lets the game react by advancing Host frames or seconds.
 * Shown adverts are read back from TGSDK.shownAds, and errors from Debug.logged.
 */
using System.Collections.Generic;
using System.Linq;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.Skins;
using Daldatix.PlayTheBall.UI;
using Daldatix.PlayTheBall.UI.Views;
using Daldatix.PlayTheBall.UI.Views.GamePanel;
using Example;
using Together;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GamePanelTests
    {
        // The guide skin runs from the birth point along the level's tip path, then the panel comes back.
        static void AssertTipPathPlays(GameScene s, GamePanelView panel)
        {
            // While the path plays, the panel is hidden and the controller refuses input, and both
            // must already hold before any frame runs.
            Assert.False(panel.visible);
            Assert.False(s.gameController.interactable);
            Host.RunFrames(2);
            // After two frames the guide is the only skin view without a sphere; Single fails if
            // there are none or several.
            var guide = Object.FindObjectsOfType<BaseSkinView>().Single(v => v.sphere == null);
            // Waits at most 600 frames, so a path that never ends fails the next assert instead of
            // hanging.
            for (int i = 0; i < 600 && !panel.visible; i++)
                Host.RunFrames(1);
            Assert.True(panel.visible);
            Assert.True(s.gameController.interactable);
            // The guide must stop within 0.02 units of the path's last point.
            Assert.True(Vector3.Distance(guide.transform.position, s.gameController.map.tipPath.Last()) < 0.02f);
            Host.RunFrames(3);
            // The test uses == rather than Assert.Null, so a destroyed guide counts as gone three
            // frames later.
            Assert.True(guide == null);
        }

        static void Press(PurchaseTipView view, string button)
        {
            // The frames before the press let the confirm box open, and the frames after it let
            // the flow move on; invoking onClick directly skips the Button's interactable check.
            Host.RunFrames(2);
            view.transform.Find("AddCrystalsConfirmPanel/Panel/" + button).GetComponent<Button>().onClick.Invoke();
            Host.RunFrames(2);
        }

        [Fact]
        public void PauseShowsTheLevelThenRestartAndAbort()
        {
            var s = Support.PlayFromMenu();
            var ui = s.uiController;
            var panel = ui.GetView<GamePanelView>();
            var pause = ui.GetView<PauseView>();

            ui.NavigateTo(pause);
            Host.RunFrames(2);
            // Opening pause stops physics, and its labels show the level and the credits of a
            // fresh save.
            Assert.False(Physics.autoSimulation);
            Assert.Equal("LEVEL 1", Support.Text(pause, "LevelLabel"));
            Assert.Equal("CREDITS: 0", Support.Text(pause, "CreditsLabel"));

            ui.BackToLastView();
            Assert.True(Physics.autoSimulation);
            var oldRoot = s.gameController.map.root;
            // Restart replaces the level: after 3 s the old map root is destroyed and level "1"
            // plays again with a birth-point sphere.
            panel.RestartGame();
            Host.RunSeconds(3);
            Assert.True(oldRoot == null);
            Assert.Equal("1", s.gameController.levelName);
            Assert.True(s.gameController.playing && s.gameController.birthPointSphere != null);
            Assert.True(panel.visible);

            ui.NavigateTo(pause);
            // Aborting from pause and returning to the main view unloads to "$MainMenu" and leaves
            // both views inactive.
            panel.AbortGame();
            ui.BackToMainView();
            Host.RunSeconds(3);
            Assert.Same(ui.mainMenu, ui.currentView);
            Assert.False(panel.gameObject.activeSelf || pause.gameObject.activeSelf);
            Assert.Equal("$MainMenu", s.gameController.levelName);
        }

        [Fact]
        public void TipPathBoughtWithEnoughCrystalsPlaysThenPlaysAgain()
        {
            var s = Support.PlayFromMenu();
            var panel = s.uiController.GetView<GamePanelView>();
            // 20 crystals are exactly enough, since buying leaves 0, so the tip costs 20.
            PlayerManager.instance.crystals = 20;

            // While the tip is unbought, asking to play it opens PurchaseTipView with physics
            // paused.
            panel.PlayTipPath();
            Host.RunFrames(2);
            var buy = Assert.IsType<PurchaseTipView>(s.uiController.currentView);
            Assert.False(Physics.autoSimulation);
            buy.GetWithCrystal();
            Assert.Equal(0u, PlayerManager.instance.crystals);
            Assert.True(LevelManager.instance.GetInfo("1").tipPathPurchased);
            Host.RunFrames(1);
            Assert.Same(panel, s.uiController.currentView);
            AssertTipPathPlays(s, panel);

            // Once the tip is bought, it plays at once with no purchase view.
            panel.PlayTipPath();
            Assert.Same(panel, s.uiController.currentView);
            AssertTipPathPlays(s, panel);
        }

        [Fact]
        public void TooFewCrystalsAskThenLeadToTheCrystalPanelAndRetry()
        {
            var s = Support.PlayFromMenu();
            var ui = s.uiController;
            var panel = ui.GetView<GamePanelView>();
            var buy = ui.GetView<PurchaseTipView>();
            var box = buy.transform.Find("AddCrystalsConfirmPanel").gameObject;
            // Trace: 5 is short of 20, so the box opens. Each reward advert adds 10. At 15 the box
            // reopens on return; at 25 the return completes the purchase, leaving 5.
            PlayerManager.instance.crystals = 5;
            panel.PlayTipPath();
            Host.RunFrames(2);

            buy.GetWithCrystal();
            Assert.True(box.activeSelf);
            Assert.Equal("Crytals are not enough. Go to crystal purchase panel?", Support.Text(box.transform, "Panel/Text"));
            Press(buy, "Cancel");
            Assert.False(box.activeSelf);
            Assert.Same(buy, ui.currentView);

            buy.GetWithCrystal();
            // Confirm moves to the crystal shop, and BackToLastView returns to the purchase view,
            // which asks again.
            Press(buy, "Confirm");
            var shop = Assert.IsType<CrystalPurchasePanelView>(ui.currentView);
            shop.WatchRewardAd();
            ui.BackToLastView();
            Host.RunFrames(2);
            Assert.True(box.activeSelf);
            Press(buy, "Confirm");
            shop.WatchRewardAd();
            Assert.Equal(25u, PlayerManager.instance.crystals);
            ui.BackToLastView();
            Host.RunFrames(2);

            Assert.Equal(5u, PlayerManager.instance.crystals);
            Assert.True(LevelManager.instance.GetInfo("1").tipPathPurchased);
            Assert.Same(panel, ui.currentView);
            AssertTipPathPlays(s, panel);
        }

        [Fact]
        public void TipPathBoughtWithAnAdvert()
        {
            var s = Support.PlayFromMenu();
            var panel = s.uiController.GetView<GamePanelView>();
            panel.PlayTipPath();
            Host.RunFrames(2);

            ((PurchaseTipView)s.uiController.currentView).GetWithAd();
            // Only the hint reward advert was shown, and it marks the level's tip path as bought.
            Assert.Equal(new[] { "YOUR_HINT_REWARD_AD_SCENE_ID" }, TGSDK.shownAds);
            Assert.True(LevelManager.instance.GetInfo("1").tipPathPurchased);
            Host.RunFrames(1);
            Assert.Same(panel, s.uiController.currentView);
            AssertTipPathPlays(s, panel);
        }

        [Fact]
        public void CrystalPanelRewardsAdvertsAndPacksStayUnpaid()
        {
            var s = Support.StartGame();
            var ui = s.uiController;
            var shop = ui.GetView<CrystalPurchasePanelView>();
            var pc = s.purchaseController;
            ui.NavigateTo(shop);
            Host.RunFrames(2);

            // A reward advert from an empty balance gives 10 crystals and stays on the shop.
            shop.WatchRewardAd();
            Assert.Equal(10u, PlayerManager.instance.crystals);
            Assert.Same(shop, ui.currentView);

            // A pack purchase shows WaitingPanel, and a second purchase made while it waits is
            // refused with a logged error.
            pc.Purchase60Crystals();
            Assert.IsType<WaitingPanel>(ui.currentView);
            pc.Purchase660Crystals();
            Assert.Contains("Error: Another purchase is handling.", Debug.logged);
            // With no payment callback, the shop returns after 3.1 s and no crystals are added.
            Host.RunSeconds(3.1f);
            Assert.Same(shop, ui.currentView);
            Assert.Equal(10u, PlayerManager.instance.crystals);

            pc.Purchase135Crystals();
            Host.RunSeconds(1);
            // The 310 at the end is the 10 from the advert plus the 300 pack answered with "0";
            // the 135 pack, answered with "1", adds nothing.
            pc.SendMessage("WXPayCallback", "1");
            Assert.Same(shop, ui.currentView);
            pc.Purchase300Crystals();
            Host.RunSeconds(1);
            pc.SendMessage("WXPayCallback", "0");
            Assert.Same(shop, ui.currentView);
            Host.RunSeconds(3);
            Assert.Same(shop, ui.currentView);
            Assert.Equal(310u, PlayerManager.instance.crystals);

            var shown = new List<BaseUIView>();
            ui.onCurrentViewChanged.AddListener((from, to) => shown.Add(to));
            bool closed = false;
            // The forced advert closes before ShowForcedAd returns, passing through WaitingPanel
            // and back to the shop.
            s.advertisementController.ShowForcedAd(() => closed = true);
            Assert.True(closed);
            Assert.Equal(new BaseUIView[] { ui.GetView<WaitingPanel>(), shop }, shown);
            Assert.Equal("YOUR_FORCED_AD_SCENE_ID", TGSDK.shownAds.Last());
        }

        [Fact]
        public void NavigationHistoryAndOverlays()
        {
            var ui = Support.StartGame().uiController;
            var selector = ui.GetView<LevelSelectorView>();
            var settings = ui.GetView<SettingsPanelView>();

            ui.BackToLastView();
            Assert.Same(ui.mainMenu, ui.currentView);
            ui.NavigateTo(selector);
            // Navigating twice to the same view records the main menu in the history only once.
            ui.NavigateTo(selector);
            Host.RunFrames(2);
            Assert.Equal(new[] { ui.mainMenu }, ui.viewHistory);
            Assert.False(ui.mainMenu.gameObject.activeSelf);

            // An overlay keeps the view beneath it visible and pushes that view to the front of
            // the history.
            ui.Overlay(settings);
            Host.RunFrames(2);
            Assert.True(selector.visible && settings.visible);
            Assert.Equal(new BaseUIView[] { selector, ui.mainMenu }, ui.viewHistory);

            ui.BackToLastView();
            Host.RunFrames(2);
            Assert.Same(selector, ui.currentView);
            Assert.False(settings.gameObject.activeSelf);

            ui.Overlay(settings);
            // BackToMainView clears the history and hides both the overlay and the view beneath
            // it.
            ui.BackToMainView();
            Host.RunFrames(2);
            Assert.Same(ui.mainMenu, ui.currentView);
            Assert.Empty(ui.viewHistory);
            Assert.False(selector.gameObject.activeSelf || settings.gameObject.activeSelf);
            Assert.True(ui.mainMenu.visible);
        }

        [Fact]
        public void OneAdvertAtATimeAndRefusalsStillClose()
        {
            var s = Support.StartGame();
            var ads = s.advertisementController;
            var ui = s.uiController;
            bool? nested = null, later = null;

            // A request made inside another advert's callback is refused with false and a logged
            // error, while the outer advert still pays 10 and the scene id is cleared afterwards.
            ads.ShowCrystalRewardAd(ok => ads.ShowCrystalRewardAd(r => nested = r));
            Assert.False(nested);
            Assert.Contains("Error: Another advertisement is showing now.", Debug.logged);
            Assert.Equal(10u, PlayerManager.instance.crystals);
            Assert.Null(ads.currentSceneId);

            // Clearing TGSDK's private static _preloaded by reflection makes the hint advert fail:
            // its callback gets false and the tip stays unbought.
            typeof(TGSDK).GetField("_preloaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            ads.ShowHintRewardAd("1", r => later = r);
            Assert.False(later);
            Assert.False(LevelManager.instance.GetInfo("1").tipPathPurchased);
            bool closed = false;
            // A forced advert that cannot show still calls its close callback and leaves
            // navigation untouched.
            ads.ShowForcedAd(() => closed = true);
            Assert.True(closed);
            Assert.Equal(new[] { "YOUR_CRYSTAL_REWARD_AD_SCENE_ID" }, TGSDK.shownAds);
            Assert.Same(ui.mainMenu, ui.currentView);
            Assert.Empty(ui.viewHistory);

            TGSDK.PreloadAd();
            ads.ShowHintRewardAd("1", r => later = r);
            Assert.True(later);
            Assert.True(LevelManager.instance.GetInfo("1").tipPathPurchased);

            // Offline, a reward advert fails with no scene id left and no change of view.
            TGSDK.offline = true;
            ads.ShowCrystalRewardAd(r => later = r);
            Assert.False(later);
            Assert.Null(ads.currentSceneId);
            Assert.Same(ui.mainMenu, ui.currentView);
        }
    }
}
