/*
 * Holds the game's localized strings and fonts for each language, remembers the chosen language in
 * PlayerPrefs and tells listeners when it changes. The single instance runs LoadData in its
 * constructor. LoadData picks the saved language or, when none is saved, one derived from the
 * system language, and assigns it through currentLanguage. That setter swaps in the matching
 * LanguageContent, saves the choice and raises OnLanguageChanged, whose subscribers such as
 * TextLocalizer then read GetText and standardFont again. Components subscribe in Awake and apply
 * the current language immediately, so they do not depend on having seen an earlier event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Daldatix.PlayTheBall.Localization
{
    /// <summary>
    /// The strings and font for one language; texts maps keys such as "ui/messagebox/confirm" to
    /// display text.
    /// </summary>
    public class LanguageContent
    {
        public Dictionary<string, string> texts;
        public Font standardFont;
    }

    public class LanguageManager
    {
        /// <summary>
        /// The constructor is private, so this field holds the only instance. It is created during
        /// type initialization, which also loads the fonts in _contents.
        /// </summary>
        public static readonly LanguageManager instance = new LanguageManager();

        /// <summary>
        /// This is an instance field initializer, so it runs before the constructor body and is
        /// ready when LoadData sets the language. Every language should define the same keys,
        /// because GetText returns null for a key missing from the current table. Placeholders such
        /// as $(crystals), $(skin) and $(stars) are returned exactly as written, and the English
        /// crystal-requisite text contains Unity rich-text size markup. Fonts come from
        /// Resources.Load, which returns null if the asset is missing; Traditional Chinese and
        /// English share one font.
        /// </summary>
        private Dictionary<Language, LanguageContent> _contents = new Dictionary<Language, LanguageContent>
        {
            {
                Language.SimplifiedChinese,
                new LanguageContent()
                {
                    texts = new Dictionary<string, string>
                    {
                        { "crystals", "水晶" },
                        { "credits", "积分" },
                        { "level", "关卡" },
                        { "restart", "重玩" },
                        { "skin-name/Basketball", "篮球" },
                        { "skin-name/Chicken", "小鸡" },
                        { "skin-name/Comet", "彗星" },
                        { "skin-name/Default", "默认" },
                        { "skin-name/Football", "足球" },
                        { "skin-name/LvBu", "吕布" },
                        { "skin-name/Oba", "欧巴" },
                        { "skin-name/Ninja", "忍者" },
                        { "skin-name/Panda", "熊猫" },
                        { "skin-name/Robot", "机器人" },
                        { "ui/messagebox/confirm", "是" },
                        { "ui/messagebox/cancel", "否" },
                        { "ui/general/confirm-add-crystals", "水晶数量不够，是否购买？" },
                        { "ui/skin-selector/confirm-purchase", "是否要花费 $(crystals) 水晶购买 ‘$(skin)’？" },
                        { "ui/skin-selector/confirm-select-skin", "是否要换上新的皮肤？" },
                        { "ui/level-selector/crystal-requisite", "再获得\n$(stars) 颗\n星星继续" },
                        { "ui/game-panel/hint", "-  以 下 方 式 获 得 提 示  -" },
                        { "ui/game-succeeded-notification/hint", "上划通知进入下一关，下划重玩本关。" },
                        { "gear-hint/birth-point", "弹球：点击屏幕发射" },
                        { "gear-hint/destination", "终点：把球弹到这里" },
                        { "gear-hint/crystal", "水晶：吃它" },
                        { "gear-hint/simple-object", "障碍：弹球在这里会被反弹" },
                        { "gear-hint/rebounder", "反弹方块：同样也能反弹球体" },
                        { "gear-hint/emitter", "弹射器：指哪儿打哪儿" },
                        { "gear-hint/additional-sphere", "补充弹球：撞击后按照设定的方向弹出" },
                        { "gear-hint/redirector", "变向弹射器：点击来切换方向\n（可以一直点哦）" },
                        { "gear-hint/stopper", "暂停点：弹球会在这里停下\n点击屏幕再次将之发射" },
                        { "gear-hint/duplicator", "复制器：球体撞在哪里\n另一面就会出现一个新的球体" },
                        { "gear-hint/dominos", "多米诺骨牌" },
                        { "gear-hint/slot-machine", "弹球老虎机：随机数量，随机方向\n（运气有时也很重要！）" },
                        { "gear-hint/accelerator", "加速器：给弹球附加一个指定方向的加速度" },
                        { "gear-hint/portal", "传送门：\n什么颜色进去，什么颜色出来\n什么方向进去，什么方向出来" },
                    },
                    standardFont = Resources.Load<Font>("Fonts/ChinaTF")
                }
            },
            {
                Language.TraditionalChinese,
                new LanguageContent()
                {
                    texts = new Dictionary<string, string>
                    {
                        { "crystals", "水晶" },
                        { "credits", "積分" },
                        { "level", "關卡" },
                        { "restart", "重玩" },
                        { "skin-name/Basketball", "籃球" },
                        { "skin-name/Chicken", "小雞" },
                        { "skin-name/Comet", "彗星" },
                        { "skin-name/Default", "默認" },
                        { "skin-name/Football", "足球" },
                        { "skin-name/LvBu", "呂布" },
                        { "skin-name/Oba", "歐巴" },
                        { "skin-name/Ninja", "忍者" },
                        { "skin-name/Panda", "熊貓" },
                        { "skin-name/Robot", "機器人" },
                        { "ui/messagebox/confirm", "是" },
                        { "ui/messagebox/cancel", "否" },
                        { "ui/general/confirm-add-crystals", "水晶數量不夠，是否購買？" },
                        { "ui/skin-selector/confirm-purchase", "是否要花費 $(crystals) 水晶購買 ‘$(skin)’？" },
                        { "ui/skin-selector/confirm-select-skin", "是否要換上新的皮膚？" },
                        { "ui/level-selector/crystal-requisite", "再獲得\n$(stars) 顆\n星星繼續" },
                        { "ui/game-panel/hint", "-  以 下 方 式 獲 得 提 示  -" },
                        { "ui/game-succeeded-notification/hint", "上劃通知進入下壹關，下劃重玩本關。" },
                        { "gear-hint/birth-point", "彈球：點擊屏幕發射" },
                        { "gear-hint/destination", "終點：把球彈到這裏" },
                        { "gear-hint/crystal", "水晶：吃它" },
                        { "gear-hint/simple-object", "障礙：彈球在這裏會被反彈" },
                        { "gear-hint/rebounder", "反彈方塊：同樣也能反彈球體" },
                        { "gear-hint/emitter", "彈射器：指哪兒打哪兒" },
                        { "gear-hint/additional-sphere", "補充彈球：撞擊後按照設定的方向彈出" },
                        { "gear-hint/redirector", "變向彈射器：點擊來切換方向\n（可以壹直點哦）" },
                        { "gear-hint/stopper", "暫停點：彈球會在這裏停下\n點擊屏幕再次將之發射" },
                        { "gear-hint/duplicator", "復制器：球體撞在哪裏\n另壹面就會出現壹個新的球體" },
                        { "gear-hint/dominos", "多米諾骨牌" },
                        { "gear-hint/slot-machine", "彈球老虎機：隨機數量，隨機方向\n（運氣有時也很重要！）" },
                        { "gear-hint/accelerator", "加速器：給彈球附加壹個指定方向的加速度" },
                        { "gear-hint/portal", "傳送門：\n什麽顏色進去，什麽顏色出來\n什麽方向進去，什麽方向出來" },
                    },
                    standardFont = Resources.Load<Font>("Fonts/Silom")
                }
            },
            {
                Language.English,
                new LanguageContent()
                {
                    texts = new Dictionary<string, string>
                    {
                        { "crystals", "CRYSTALS" },
                        { "credits", "CREDITS" },
                        { "level", "LEVEL" },
                        { "restart", "RESTART" },
                        { "skin-name/Basketball", "BASKETBALL" },
                        { "skin-name/Chicken", "CHICKEN" },
                        { "skin-name/Comet", "COMET" },
                        { "skin-name/Default", "DEFAULT" },
                        { "skin-name/Football", "FOOTBALL" },
                        { "skin-name/LvBu", "LVBU" },
                        { "skin-name/Oba", "OBA" },
                        { "skin-name/Ninja", "NINJA" },
                        { "skin-name/Panda", "PANDA" },
                        { "skin-name/Robot", "ROBOT" },
                        { "ui/messagebox/confirm", "Yes" },
                        { "ui/messagebox/cancel", "No" },
                        { "ui/general/confirm-add-crystals", "Crytals are not enough. Go to crystal purchase panel?" },
                        { "ui/skin-selector/confirm-purchase", "Are you sure to buy '$(skin)' with $(crystals) crystals?" },
                        { "ui/skin-selector/confirm-select-skin", "Will you wear '$(skin)' right now?" },
                        { "ui/level-selector/crystal-requisite", "<size=13>$(stars)</size>\nMore\nStars\nNeeded" },
                        { "ui/game-panel/hint", "-  GET TIPS  -" },
                        { "ui/game-succeeded-notification/hint", "Swipe up to play the next level, swipe down to restart current level." },
                        { "gear-hint/birth-point", "The Ball:\nTouch the screen to launch" },
                        { "gear-hint/destination", "Destination:\nThis is your target" },
                        { "gear-hint/crystal", "Crystals:\nEat them!" },
                        { "gear-hint/simple-object", "Obstacles:\nThe ball will rebound here" },
                        { "gear-hint/rebounder", "Rebounder:\nAlso rebounds the ball" },
                        { "gear-hint/emitter", "Emitter:\nEmit the ball at specified direction" },
                        { "gear-hint/additional-sphere", "Additional Sphere:\nHit it to launch" },
                        { "gear-hint/redirector", "Directional Emitter:\nClick to change direction\n(You can click it at anytime)" },
                        { "gear-hint/stopper", "Stopper:\nThe ball will stop here\nTouch the screen to launch it again" },
                        { "gear-hint/duplicator", "Duplicator:\nWherever the ball hits\nIt creates a new ball at the oppisite side" },
                        { "gear-hint/dominos", "Dominos" },
                        { "gear-hint/slot-machine", "Slot Machine:\nRandom number, random direction.\n(Sometimes luck also matters)" },
                        { "gear-hint/accelerator", "Accelerator:\nAdd force to sphere at specified direction" },
                        { "gear-hint/portal", "Portal:\nPaired by color\nKeep direction and speed of the ball unchanged" },
                    },
                    standardFont = Resources.Load<Font>("Fonts/Silom")
                }
            }
        };

        /// <summary>
        /// PlayerPrefs key under which the language is stored as its integer enum value.
        /// </summary>
        const string kLanugageKey = "Lanugage";

        /// <summary>
        /// Raised after every assignment to currentLanguage, even when the value is unchanged, and
        /// only once the new content and the save are in place.
        /// </summary>
        public event Action<Language> OnLanguageChanged;

        LanguageManager()
        {
            LoadData();
        }

        Language _currentLanguage;
        /// <summary>
        /// Cached table for _currentLanguage, replaced together with it in the setter.
        /// </summary>
        LanguageContent _currentLanguageContent;
        public Language currentLanguage
        {
            get
            {
                return _currentLanguage;
            }
            // A language with no entry in _contents makes the lookup throw KeyNotFoundException.
            // By then _currentLanguage is already set, but neither the save nor the event has
            // happened.
            set
            {
                _currentLanguage = value;
                _currentLanguageContent = _contents[_currentLanguage];
                SaveData();

                if (OnLanguageChanged != null)
                    OnLanguageChanged(_currentLanguage);
            }
        }

        public Font standardFont
        {
            get
            {
                // Null only while no language content has been set. After construction it is the
                // current language's font, which may itself be null if Resources.Load found
                // nothing.
                return _currentLanguageContent == null ? null : _currentLanguageContent.standardFont;
            }
        }

        public void LoadData()
        {
            // -1 is the default returned when nothing is saved, and it serves as the marker for
            // "no choice yet".
            var lang = PlayerPrefs.GetInt(kLanugageKey, -1);
            if (lang == -1)
            {
                // Only the two Chinese system languages map to their own tables; anything else,
                // for example SystemLanguage.French, falls back to English. The result goes
                // through the setter, so it is saved at once and later runs skip this switch.
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.ChineseSimplified:
                        currentLanguage = Language.SimplifiedChinese;
                        break;
                    case SystemLanguage.ChineseTraditional:
                        currentLanguage = Language.TraditionalChinese;
                        break;
                    default:
                        currentLanguage = Language.English;
                        break;
                }
            }
            else
            {
                // The stored integer is cast back without a range check; a value with no table
                // makes the setter throw.
                currentLanguage = (Language)lang;
            }
        }

        public void SaveData()
        {
            // Only SetInt is called; writing the preferences to disk is left to PlayerPrefs' own
            // saving.
            PlayerPrefs.SetInt(kLanugageKey, (int)currentLanguage);
        }

        /// <summary>
        /// Looks the key up in the current language's table. TryGetValue leaves result null for an
        /// unknown key, so missing keys return null rather than throwing.
        /// </summary>
        public string GetText(string key)
        {
            string result;
            _currentLanguageContent.texts.TryGetValue(key, out result);
            return result;
        }
    }
}
