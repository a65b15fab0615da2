/*
 * Holds the player's credits, crystals, stars and skins as one record saved to PlayerPrefs as
 * JSON. The constructor listens to LevelManager, so a better level result adds its credit and star
 * differences to the totals, and each new star also grants one crystal. LoadPlayerData restores or
 * resets the record and announces its values. LoadSkins fills the skin table, and PurchaseSkin
 * spends crystals on skins. Setters ignore unchanged values, save the record and raise their
 * change events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    public class PlayerManager
    {
        public static readonly PlayerManager instance = new PlayerManager();

        public event Action<uint> OnTotalCreditsChanged;
        public event Action<uint> OnCrystalCountChanged;
        public event Action<uint> OnStarCountChanged;

        public event Action<string> OnCurrentSkinChanged;
        public event Action<string> OnSkinPurchased;

        public event Action OnAdsRemoved;

        /// <summary>
        /// The whole record is serialized together, so saving after any change writes every field.
        /// </summary>
        [Serializable]
        struct PlayerData
        {
            public uint totalCredits;
            public uint crystals;
            public uint stars;
            public string currentSkin;
            public List<string> purchasedSkins;
        }

        private PlayerData _playerData;
        private const string kPlayerDataKey = "PlayerData";

        /// <summary>
        /// Keyed by each SkinAsset's own name. It is empty until LoadSkins runs, and the skin
        /// checks below depend on it.
        /// </summary>
        private Dictionary<string, SkinAsset> _skins = new Dictionary<string, SkinAsset>();

        private PlayerManager()
        {
            // Only a level's best credits count toward the total: raising a best of 40 to 55 adds
            // 15.
            LevelManager.instance.OnLevelCreditsUpdated += (name, prevCredits, credits) =>
            {
                totalCredits = totalCredits - prevCredits + credits;
            };
            // Example: raising a best from 1 to 3 stars adds 2 stars and 2 crystals. The stars
            // setter does not save, but the crystals assignment after it saves the whole record,
            // stars included.
            LevelManager.instance.OnLevelStarsUpdated += (name, prevStars, stars) =>
            {
                var diff = stars - prevStars;
                this.stars += diff;
                crystals += diff;
            };
        }

        public uint totalCredits
        {
            get { return _playerData.totalCredits; }
            set
            {
                // Equal values return early, with no save and no event.
                if (totalCredits == value) return;
                
                _playerData.totalCredits = value;
                SavePlayerData();

                OnTotalCreditsChanged?.Invoke(value);
            }
        }

        public uint crystals
        {
            get { return _playerData.crystals; }
            set
            {
                if (crystals == value) return;

                _playerData.crystals = value;
                SavePlayerData();

                OnCrystalCountChanged?.Invoke(value);
            }
        }

        public uint stars
        {
            get { return _playerData.stars; }
            // Private, so stars change only through level results.
            private set
            {
                if (stars == value) return;
                _playerData.stars = value;
                OnStarCountChanged?.Invoke(value);
            }
        }

        public string currentSkin
        {
            get { return _playerData.currentSkin; }
            set
            {
                if (currentSkin == value) return;
                // Requires LoadSkins to have run and the skin to be owned; if either is missing it
                // throws rather than returning.
                if (!_skins.ContainsKey(value))
                {
                    throw new Exception(string.Format("Skin '{0}' does not exist.", value));
                }
                if (!_playerData.purchasedSkins.Contains(value))
                {
                    throw new Exception(string.Format("Skin '{0}' has not been purchased.", value));
                }

                _playerData.currentSkin = value;
                SavePlayerData();

                OnCurrentSkinChanged?.Invoke(value);
            }
        }

        public GameObject currentSkinPrefab
        {
            // Throws if skins are not loaded or the current skin is missing from the table.
            get { return _skins[currentSkin].prefab; }
        }

        public ReadOnlyCollection<string> purchasedSkins
        {
            get { return _playerData.purchasedSkins.AsReadOnly(); }
        }

        public IReadOnlyDictionary<string, SkinAsset> skins
        {
            get { return _skins; }
        }

        public void SavePlayerData()
        {
            PlayerPrefs.SetString(kPlayerDataKey, JsonUtility.ToJson(_playerData));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// If reading or checking the record throws, it is replaced by a fresh record with zero
        /// credits and crystals and only "Default" owned, and that record is saved. Listeners then
        /// receive the credit, crystal and skin values.
        /// </summary>
        public void LoadPlayerData()
        {
            var json = PlayerPrefs.GetString(kPlayerDataKey);
            try
            {
                _playerData = JsonUtility.FromJson<PlayerData>(json);
                CheckPlayerData();
            }
            catch
            {
                _playerData = new PlayerData()
                {
                    totalCredits = 0,
                    crystals = 0,
                    currentSkin = "Default",
                    purchasedSkins = new List<string>()
                    {
                        "Default"
                    },
                };
                SavePlayerData();
            }

            OnTotalCreditsChanged?.Invoke(_playerData.totalCredits);
            OnCrystalCountChanged?.Invoke(_playerData.crystals);
            OnCurrentSkinChanged?.Invoke(_playerData.currentSkin);
        }

        void CheckPlayerData()
        {
            bool save = false;

            // Repairs a record with no current skin or no owned skins. A null owned list throws
            // here, and the caller then resets the whole record.
            if (_playerData.currentSkin == null || _playerData.currentSkin == string.Empty)
            {
                _playerData.currentSkin = "Default";
                save = true;
            }

            if (_playerData.purchasedSkins.Count == 0)
            {
                _playerData.purchasedSkins.Add("Default");
                save = true;
            }

            if (save)
            {
                SavePlayerData();
            }
        }

        /// <summary>
        /// Returns true if the skin is already owned or is bought, and false if crystals are short.
        /// Throws for an unknown skin or one priced in money. Example: a price of 100 with 150
        /// crystals leaves 50 and adds the skin; with 60 crystals nothing changes.
        /// </summary>
        public bool PurchaseSkin(string name)
        {
            if (purchasedSkins.Contains(name)) return true;

            if (!skins.TryGetValue(name, out var skin))
            {
                throw new Exception("Skin not found.");
            }

            if (skin.currency == SkinAsset.Currency.Money)
            {
                throw new Exception("Money is not supported.");
            }

            if (skin.amount > crystals)
            {
                return false;
            }

            // The crystals setter already saves; the save below records the new skin.
            crystals -= skin.amount;
            _playerData.purchasedSkins.Add(name);
            SavePlayerData();

            OnSkinPurchased?.Invoke(name);

            return true;
        }

        /// <summary>
        /// Clears the table first, so calling again reloads the same fixed list from
        /// Resources/Skins.
        /// </summary>
        public void LoadSkins()
        {
            _skins.Clear();
            LoadSkin("Default");
            LoadSkin("Football");
            LoadSkin("Basketball");
            LoadSkin("Chicken");
            LoadSkin("Panda");
            LoadSkin("Robot");
            LoadSkin("LvBu");
            LoadSkin("Ninja");
            LoadSkin("Comet");
        }

        void LoadSkin(string skinName)
        {
            var skin = Resources.Load<SkinAsset>("Skins/" + skinName);
            _skins[skin.name] = skin;
            Debug.Log(string.Format("Skin '{0}' loaded.", skin.name));
        }
    }
}
