/*
 * Keeps the list of levels and each level's saved progress. Load reads the menu map and the
 * numbered game levels from Resources, then restores each level's LevelInfo from PlayerPrefs under
 * "L:" plus its name, along with the last played level and the unlocked count. TryUnlockNextLevel,
 * PurchaseTipPath and UpdatePerformance change a LevelInfo, write it back through SetInfo and
 * raise events. CheckStarBarrier halts unlocking every starBarrierLevelCount levels until
 * PlayerManager's star total is high enough. Create hands a level's stored JSON to MapLoader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    public class LevelManager
    {
        public static readonly LevelManager instance = new LevelManager();

        /// <summary>
        /// Raised by SetInfo after every write, even when no value changed.
        /// </summary>
        public event Action<string, LevelInfo> OnLevelInfoUpdated;
        public event Action<string> OnLevelUnlocked;
        /// <summary>
        /// Arguments are the level name, the previous best and the new best; raised only when the
        /// new value is higher.
        /// </summary>
        public event Action<string, uint, uint> OnLevelCreditsUpdated;
        public event Action<string, uint, uint> OnLevelStarsUpdated;
        public event Action<string> OnLevelTipPathPurchased;
        public event Action OnStarBarrierReached;
        public event Action OnStarBarrierPassed;

        /// <summary>
        /// A star check applies each time the unlocked count reaches a multiple of this. It must
        /// not be zero, because CheckStarBarrier takes the unlocked count modulo it.
        /// </summary>
        public int starBarrierLevelCount { get; set; } = 20;
        /// <summary>
        /// Stars needed per barrier step: the nth barrier asks for n times this, so 55 at 20 levels
        /// and 110 at 40.
        /// </summary>
        public int starBarrierRequisite { get; set; } = 55;

        /// <summary>
        /// Game level names in play order, "1", "2" and so on; a name's index is its number minus
        /// one.
        /// </summary>
        private List<string> _gameLevelNames = new List<string>();
        /// <summary>
        /// Keyed by level name. Holds the game levels plus any map loaded with gameLevel false,
        /// such as "$MainMenu".
        /// </summary>
        private Dictionary<string, Level> _levels = new Dictionary<string, Level>();

        private const string kLastPlayedLevelKey = "LastPlayedLevel";
        private const string kUnlockedLevelCount = "UnlockedLevelCount";

        private string _lastPlayedLevel;
        private int _unlockedLevelCount;

        public IReadOnlyList<string> gameLevelNames { get { return _gameLevelNames; } }

        public IEnumerable<LevelInfo> levelInfos
        {
            get
            {
                foreach (var kv in _levels)
                {
                    yield return kv.Value.info;
                }
            }
        }

        public string lastPlayedLevel
        {
            get { return _lastPlayedLevel; }
            // Each assignment also writes PlayerPrefs. Load sets the backing field directly, so
            // restoring does not rewrite it.
            private set
            {
                _lastPlayedLevel = value;
                PlayerPrefs.SetString(kLastPlayedLevelKey, value);
            }
        }

        public int unlockedLevelCount
        {
            get { return _unlockedLevelCount; }
            private set
            {
                _unlockedLevelCount = value;
                PlayerPrefs.SetInt(kUnlockedLevelCount, value);
            }
        }

        /// <summary>
        /// With unlockedLevelCount at 1 this reads index 0, which is level "1"; a count of zero
        /// would index -1 and throw.
        /// </summary>
        public string lastUnlockedLevel
        {
            get { return _gameLevelNames[_unlockedLevelCount - 1]; }
        }

        public bool starBarrierReached { get; private set; }
        /// <summary>
        /// Updated only when the unlocked count sits on a barrier; otherwise it keeps its last
        /// value.
        /// </summary>
        public int starBarrierRequiredStars { get; private set; }

        /// <summary>
        /// Levels are loaded before progress is read, because CheckStarBarrier compares the
        /// unlocked count with the number of game levels. It also reads
        /// PlayerManager.instance.stars, so the player's data should already be loaded for the
        /// barrier to be judged correctly.
        /// </summary>
        public void Load()
        {
            LoadLevel("$MainMenu", false);
            LoadLevels("GameLevels", 1);

            // Defaults on a first run: level "1" last played and one level unlocked.
            _lastPlayedLevel = PlayerPrefs.GetString(kLastPlayedLevelKey, "1");
            _unlockedLevelCount = PlayerPrefs.GetInt(kUnlockedLevelCount, 1);

            CheckStarBarrier();
        }

        /// <summary>
        /// A struct, so GetLevel returns a copy; changes must be stored back into _levels, as
        /// SetInfo does.
        /// </summary>
        struct Level
        {
            public string mapContent;
            public LevelInfo info;
        }

        /// <summary>
        /// Throws for an unknown name, so GetInfo, Create and the progress methods throw too.
        /// </summary>
        Level GetLevel(string name)
        {
            Level level;
            if (!_levels.TryGetValue(name, out level))
            {
                throw new Exception(string.Format("Level '{0}' does not exist.", name));
            }
            return level;
        }

        /// <summary>
        /// Returns false while a barrier holds or when every level is unlocked, and true when the
        /// next level is newly or already unlocked. The next level is the one at index
        /// unlockedLevelCount: with 5 unlocked it is "6".
        /// </summary>
        public bool TryUnlockNextLevel()
        {
            if (starBarrierReached || _unlockedLevelCount >= _gameLevelNames.Count) return false;

            var nextLevel = _gameLevelNames[_unlockedLevelCount];
            var nextInfo = GetInfo(nextLevel);
            // Already unlocked: the count is left as it is and no event is raised.
            if (nextInfo.unlocked) return true;

            nextInfo.unlocked = true;
            // Incremented before SetInfo so OnLevelInfoUpdated listeners already see the new
            // count.
            unlockedLevelCount++;

            SetInfo(nextLevel, nextInfo);

            OnLevelUnlocked?.Invoke(nextLevel);

            // Reaching a multiple of starBarrierLevelCount here can set the barrier and stop later
            // unlocks.
            CheckStarBarrier();

            return true;
        }

        /// <summary>
        /// After the first call, repeated calls do nothing and raise no event.
        /// </summary>
        public void PurchaseTipPath(string name)
        {
            var info = GetInfo(name);
            if (info.tipPathPurchased)
            {
                return;
            }
            info.tipPathPurchased = true;
            SetInfo(name, info);

            OnLevelTipPathPurchased?.Invoke(name);
        }

        /// <summary>
        /// Keeps the best stars and credits seen for the level. A lower or equal result leaves them
        /// unchanged, but SetInfo still saves and raises OnLevelInfoUpdated. Example: a best of 2
        /// stars and 40 credits, then a result of 3 stars and 30 credits, gives 3 stars and 40
        /// credits and raises only the stars event, with (2, 3).
        /// </summary>
        public void UpdatePerformance(string name, uint stars, uint credits)
        {
            var info = GetInfo(name);
            var prevStars = info.stars;
            var prevCredits = info.credits;
            if (prevStars < stars)
            {
                info.stars = stars;
            }
            if (prevCredits < credits)
            {
                info.credits = credits;
            }
            SetInfo(name, info);

            if (prevStars < stars)
            {
                // Raised before CheckStarBarrier so PlayerManager's handler has already added the
                // difference to the star total that the barrier reads.
                OnLevelStarsUpdated?.Invoke(name, prevStars, stars);

                CheckStarBarrier();
            }
            if (prevCredits < credits)
            {
                OnLevelCreditsUpdated?.Invoke(name, prevCredits, credits);
            }
        }

        public LevelInfo GetInfo(string name)
        {
            return GetLevel(name).info;
        }

        /// <summary>
        /// The single path for changing a level's info: it updates the in-memory copy, persists it
        /// as JSON and notifies listeners.
        /// </summary>
        void SetInfo(string name, LevelInfo info)
        {
            var level = GetLevel(name);
            level.info = info;
            _levels[name] = level;
            PlayerPrefs.SetString("L:" + name, JsonUtility.ToJson(info));

            OnLevelInfoUpdated?.Invoke(name, info);
        }

        /// <summary>
        /// Level names are numbers, so the next is the current plus one: "7" gives "8", or null
        /// when "8" is not loaded. A non-numeric name such as "$MainMenu" makes int.Parse throw.
        /// </summary>
        public string GetNextLevel(string currentLevel)
        {
            var nextLevel = (int.Parse(currentLevel) + 1).ToString();
            if (!_levels.ContainsKey(nextLevel)) return null;
            return nextLevel;
        }

        /// <summary>
        /// Builds a fresh map from the level's stored JSON on each call.
        /// </summary>
        public Map Create(string name)
        {
            var level = GetLevel(name);
            var map = MapLoader.instance.Load(level.mapContent);

            // Names starting with '$' are non-game maps such as the menu and are not recorded as
            // last played.
            if (name[0] != '$')
            {
                lastPlayedLevel = name;
            }

            return map;
        }

        /// <summary>
        /// Loads every text asset under Levels/&lt;path&gt;, sorted by numeric file name, and names
        /// them consecutively from initialNumber whatever their file numbers: files 3, 7 and 12
        /// become levels 1, 2 and 3. Returns the first unused number. A non-numeric file name makes
        /// the sort throw.
        /// </summary>
        int LoadLevels(string path, int initialNumber)
        {
            var number = initialNumber;

            var assets = Resources.LoadAll<TextAsset>("Levels/" + path);
            Array.Sort(assets, (lhs, rhs) =>
            {
                var lhsNumber = int.Parse(lhs.name);
                var rhsNumber = int.Parse(rhs.name);
                return lhsNumber.CompareTo(rhsNumber);
            });

            foreach (var asset in assets)
            {
                LoadLevel(number.ToString(), asset.text);
                number++;
            }

            return initialNumber + assets.Length;
        }

        /// <summary>
        /// The level name comes from the asset's own name, not from path.
        /// </summary>
        void LoadLevel(string path, bool gameLevel = true)
        {
            var asset = Resources.Load<TextAsset>("Levels/" + path);
            LoadLevel(asset.name, asset.text, gameLevel);
        }

        /// <summary>
        /// gameLevel adds the name to the play order. Info starts as LevelInfo.initial, with only
        /// level "1" unlocked.
        /// </summary>
        void LoadLevel(string name, string mapContent, bool gameLevel = true)
        {
            if (gameLevel)
            {
                _gameLevelNames.Add(name);
            }

            var levelKey = "L:" + name;

            var info = LevelInfo.initial;
            info.unlocked = name == "1";

            // Shared fallback for a missing or unreadable saved entry: stores the initial info and
            // writes it to PlayerPrefs.
            Action @default = () =>
            {
                _levels[name] = new Level
                {
                    mapContent = mapContent,
                    info = info,
                };
                PlayerPrefs.SetString(levelKey, JsonUtility.ToJson(info));
            };

            // The null default marks an entry that was never saved, which takes the default path.
            // A stored value that fails to parse falls to the catch and is reset.
            var json = PlayerPrefs.GetString(levelKey, null);
            try
            {
                if (json == null) @default();
                else
                {
                    info = JsonUtility.FromJson<LevelInfo>(json);
                    _levels[name] = new Level
                    {
                        mapContent = mapContent,
                        info = info,
                    };
                }
            }
            catch
            {
                @default();
            }
        }

        /// <summary>
        /// Example with 20 and 55: at 40 unlocked levels out of 60, 110 stars are needed. With
        /// fewer stars the barrier is set. With enough, it is passed and TryUnlockNextLevel unlocks
        /// level 41, whose own CheckStarBarrier finds that 41 is not a multiple of 20 and clears
        /// the flag. No barrier applies once every level is unlocked.
        /// </summary>
        void CheckStarBarrier()
        {
            if (unlockedLevelCount == _gameLevelNames.Count || unlockedLevelCount % starBarrierLevelCount != 0)
            {
                starBarrierReached = false;
                return;
            }

            starBarrierRequiredStars = (unlockedLevelCount / starBarrierLevelCount) * starBarrierRequisite;

            if (PlayerManager.instance.stars < starBarrierRequiredStars)
            {
                starBarrierReached = true;
                OnStarBarrierReached?.Invoke();
            }
            else
            {
                starBarrierReached = false;
                OnStarBarrierPassed?.Invoke();
                TryUnlockNextLevel();
            }
        }
    }
}
