/*
 * Settings sub-view with no behavior beyond the base view.
 */
using Daldatix.PlayTheBall.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Views.SettingsPanel {

    public class LanguageView : BaseUIView {
    }
}
