/*
 * Tests the settings and account side of the game: mute, vibration and language, the pages the
 * settings panel opens, the info panel's copy hint, and skins. Open navigates the UI controller to
 * a view and runs two frames before returning it; Toggle and Text look up a child by path. Facts
 * that restart pass the data path of the first StartGame to the second, so the second start reads
 * the same saved PlayerPrefs. The last three facts work on a fresh process without building the
 * scene.
 */
using System.Linq;
using Daldatix.PlayTheBall;
using Daldatix.PlayTheBall.Audio;
using Daldatix.PlayTheBall.Localization;
using Daldatix.PlayTheBall.Skins;
using Daldatix.PlayTheBall.Vibration;
using Daldatix.PlayTheBall.UI.Views;
using Daldatix.PlayTheBall.UI.Views.SettingsPanel;
using Example;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        static T Open<T>(GameScene s) where T : Daldatix.PlayTheBall.UI.BaseUIView
        {
            var view = s.uiController.GetView<T>();
            s.uiController.NavigateTo(view);
            Host.RunFrames(2);
            return view;
        }

        static Toggle Toggle(Component view, string name) => view.transform.Find(name).GetComponent<Toggle>();

        static Text Text(Component view, string path) => view.transform.Find(path).GetComponent<Text>();

        [Fact]
        public void MuteAndVibrationAreKeptAcrossARestart()
        {
            var s = Support.StartGame();
            var path = Application.persistentDataPath;
            var settings = Open<SettingsPanelView>(s);
            Assert.Equal(1f, AudioListener.volume);

            // Setting isOn fires the toggle's handler at once, so the volume drops to 0 without
            // any frame being run.
            Toggle(settings, "MuteToggle").isOn = true;
            Assert.Equal(0f, AudioListener.volume);
            var vibration = Toggle(settings, "VibrationToggle");
            vibration.isOn = false;
            // With vibration off, Impact sends no request. Switching it back on sends one light
            // impact by itself, without any Impact call.
            VibrationController.instance.Impact();
            Assert.Empty(MMVibrationManager.requests);
            vibration.isOn = true;
            Assert.Equal(new[] { HapticTypes.LightImpact }, MMVibrationManager.requests);
            // Vibration is left off so the restart can show that the off state was saved.
            vibration.isOn = false;

            Host.Quit();
            // The volume is reset by hand, so reading 0 after the restart proves the saved mute
            // was applied again.
            AudioListener.volume = 1;
            settings = Open<SettingsPanelView>(Support.StartGame(path));
            Assert.True(Settings.instance.mute && ExAudioController.instance.mute);
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(VibrationController.instance.vibrate);
            Assert.True(Toggle(settings, "MuteToggle").isOn);
            Assert.False(Toggle(settings, "VibrationToggle").isOn);
        }

        [Fact]
        public void LanguageSwitchReachesEveryLocalizerAndTheStarHint()
        {
            // A barrier of one level makes the star-requisite hint appear in the level selector
            // right from the start.
            var s = Support.StartGame(barrier: 1);
            var settings = Open<SettingsPanelView>(s);
            var credits = Text(s.uiController.mainMenu, "Credits/Label");
            var hint = Text(s.uiController.GetView<LevelSelectorView>(), "Levels/Viewport/Content/StarRequisite(Clone)");
            Assert.Equal("CREDITS", credits.text);
            Assert.Equal("OBA", LanguageManager.instance.GetText("skin-name/Oba"));
            // The English text uses size 24. After the switch below, the Chinese text uses size 28
            // and a different font.
            Assert.Equal(24, credits.fontSize);
            Assert.Equal("<size=13>1</size>\nMore\nStar\nNeeded", hint.text);
            var languages = settings.transform.Find("LanguageView").GetComponent<LanguageView>();
            languages.Show();
            // The language view's animator is given a trigger named after the current language.
            Assert.Contains("English", languages.viewAnimator.triggers);
            Assert.True(settings.transform.Find("Facebook").gameObject.activeSelf);

            // SetLanguage takes the enum value as an int. The switch reaches every localized text,
            // the star hint and the animator trigger, and swaps which social button is shown.
            settings.SetLanguage((int)Language.SimplifiedChinese);
            Assert.Equal("积分", credits.text);
            Assert.Equal(28, credits.fontSize);
            Assert.Same(Resources.Load<Font>("Fonts/ChinaTF"), credits.font);
            Assert.Equal("再获得\n1 颗\n星星继续", hint.text);
            Assert.Equal("SimplifiedChinese", languages.viewAnimator.triggers.Last());
            Assert.False(settings.transform.Find("Facebook").gameObject.activeSelf);
            Assert.True(settings.transform.Find("Weibo").gameObject.activeSelf);
        }

        [Fact]
        public void SettingsOpenTheSixPagesAndFacebookFallsBackToTheWeb()
        {
            var settings = Open<SettingsPanelView>(Support.StartGame());
            settings.OpenMarketPage();
            settings.OpenMoreGamesPage();
            settings.OpenWeiboPage();
            settings.OpenOfficialWebsite();
            settings.OpenPrivacyPolicyPage();
            // The Facebook page first tries the app's profile link. A second call while that
            // attempt is pending adds nothing, which is why only six links are open right away.
            settings.OpenFacebookPage();
            settings.OpenFacebookPage();
            Assert.Equal(6, Application.openedURLs.Count);
            // Just over a second later the web page follows as the fallback, making seven links in
            // all.
            Host.RunSeconds(1.1f);
            Assert.Equal(new[] { "https://www.taptap.com/app/000000/review", "https://www.taptap.com/developer/00000",
                "https://weibo.com/0000000000", "http://www.gamemaker.example", "http://www.gamemaker.example/privacy.html",
                "fb://profile/0000000000000000", "https://www.facebook.com/Sample-Page-0000000000000000/" }, Application.openedURLs);

            Application.openedURLs.Clear();
            // Pausing the game before that delay ends stops the web fallback, so only the app link
            // is opened.
            settings.OpenFacebookPage();
            Host.Pause(true);
            Host.RunSeconds(1.1f);
            Assert.Equal(new[] { "fb://profile/0000000000000000" }, Application.openedURLs);
        }

        [Fact]
        public void InfoPanelCopiesTheAccountNameAndHintsForThreeSeconds()
        {
            var info = Open<InfoPanelView>(Support.StartGame());
            var hint = info.transform.Find("Hint").gameObject;
            // Copying puts the account name on the system clipboard and shows the hint for three
            // seconds: it is still shown at 2.9 and gone by 3.1.
            info.CopyWeixinID();
            Assert.Equal("sampleaccount", GUIUtility.systemCopyBuffer);
            Assert.True(hint.activeSelf);
            Host.RunSeconds(2.9f);
            Assert.True(hint.activeSelf);
            Host.RunSeconds(0.2f);
            Assert.False(hint.activeSelf);
        }

        [Fact]
        public void SkinsAreBoughtWornAndKept()
        {
            var s = Support.StartGame();
            var path = Application.persistentDataPath;
            var player = PlayerManager.instance;
            // 130 crystals buy Comet and leave 30, so Comet costs 100. Buying Chicken after that
            // returns false instead of throwing.
            player.crystals = 130;
            Assert.True(player.PurchaseSkin("Comet"));
            Assert.False(player.PurchaseSkin("Chicken"));
            // An unknown skin name throws, and so does wearing a skin that was not bought.
            Assert.Throws<System.Exception>(() => player.PurchaseSkin("LvBu"));
            Assert.Throws<System.Exception>(() => player.currentSkin = "Chicken");
            Assert.Equal(30u, player.crystals);
            Assert.Equal(new[] { "Default", "Comet" }, player.purchasedSkins);

            var oldRoot = s.gameController.map.root;
            // Wearing a new skin rebuilds the main-menu map: the old root is destroyed within
            // three seconds, and the new ball carries the comet view.
            player.currentSkin = "Comet";
            Host.RunSeconds(3);
            Assert.True(oldRoot == null);
            Assert.Equal("$MainMenu", s.gameController.levelName);
            Assert.NotNull(s.gameController.birthPointSphere.GetComponentInChildren<CometView>());

            Host.Quit();
            s = Support.StartGame(path);
            // player still points to the live manager after the restart, because NewProcess reruns
            // the singleton's constructor on the same instance.
            Assert.Equal("Comet", player.currentSkin);
            Assert.Equal(30u, player.crystals);
            Assert.NotNull(s.gameController.birthPointSphere.GetComponentInChildren<CometView>());
        }

        [Fact]
        public void ShowpieceSkinsStopRollingAndTheCometPales()
        {
            Support.NewProcess();
            PlayerManager.instance.LoadSkins();
            var skins = PlayerManager.instance.skins;
            var rolling = Object.Instantiate(skins["Football"].prefab).GetComponent<RollingSkinView>();
            var showpiece = Object.Instantiate(skins["Football"].prefab).GetComponent<RollingSkinView>();
            var comet = Object.Instantiate(skins["Comet"].prefab).GetComponent<CometView>();
            // Only the second football and the comet are made showpieces; the first football stays
            // a normal rolling skin to compare against.
            showpiece.InitializeAsShowpiece();
            comet.InitializeAsShowpiece();
            Host.RunFrames(1);
            // A frame runs before the move and one after, so the views handle the change of
            // position in an update.
            rolling.transform.position = showpiece.transform.position = Vector3.right;
            Host.RunFrames(1);

            // The rolling football turns as it moves, while the showpiece keeps a fixed 45-degree
            // yaw.
            Assert.NotEqual(Quaternion.Euler(0, 45, 0), rolling.transform.rotation);
            Assert.Equal(Quaternion.Euler(0, 45, 0), showpiece.transform.rotation);
            // A showpiece comet has its trail hidden and its body particles at half alpha.
            Assert.False(comet.transform.Find("Trail").gameObject.activeSelf);
            Assert.Equal(new Color(1, 1, 1, 0.5f), comet.transform.Find("Body").GetComponent<ParticleSystem>().main.startColor.color);
        }

        [Fact]
        public void SettingsFirstRunDefaults()
        {
            Support.NewProcess();
            // The audio controller is muted first, so that Load pushing the default "not muted" to
            // it can be seen.
            ExAudioController.instance.mute = true;
            Settings.instance.Load();
            Assert.False(Settings.instance.mute || ExAudioController.instance.mute);
            Assert.True(Settings.instance.vibrate && VibrationController.instance.vibrate);
            // On a first run mute is off and vibrate is on, and these defaults are saved straight
            // away.
            Assert.Equal("{\"mute\":false,\"vibrate\":true}", PlayerPrefs.GetString("Settings"));

            Settings.instance.vibrate = false;
            // Unreadable saved settings fall back to the defaults, so vibrate is on again even
            // though it was turned off just before.
            PlayerPrefs.SetString("Settings", "{bad");
            Settings.instance.Load();
            Assert.True(Settings.instance.vibrate && VibrationController.instance.vibrate);
        }

        [Fact]
        public void LanguageChoiceIsSavedAndReadBack()
        {
            var path = Support.NewProcess();
            // A fresh process starts in English.
            Assert.Equal(Language.English, LanguageManager.instance.currentLanguage);
            LanguageManager.instance.currentLanguage = Language.TraditionalChinese;
            Host.Quit();

            // Starting another process on the same data path reads back the saved language, and
            // text lookups use it.
            Support.NewProcess(path);
            Assert.Equal(Language.TraditionalChinese, LanguageManager.instance.currentLanguage);
            Assert.Equal("積分", LanguageManager.instance.GetText("credits"));
        }
    }
}
