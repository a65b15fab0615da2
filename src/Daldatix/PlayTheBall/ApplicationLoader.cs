/*
 * Loads the settings, skins, player data, gears and levels in that order, then fills the level
 * selector when the scene has one.
 */
using Daldatix.PlayTheBall.UI;
using Daldatix.PlayTheBall.UI.Views;
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    public class ApplicationLoader : MonoBehaviour
    {
        private void Awake()
        {
            Settings.instance.Load();
            PlayerManager.instance.LoadSkins();
            PlayerManager.instance.LoadPlayerData();
            GearFactory.instance.Load();
            LevelManager.instance.Load();

            UIController ui = UIController.instance;
            if (ui != null)
                ui.GetView<LevelSelectorView>().Load();
        }
    }
}
