/*
 * Drives the Confirm and Cancel panel shown while LevelCreator is in Place mode. Confirm commits
 * the current gear and at once starts placing another copy of the same gear at the same position
 * and rotation. Cancel abandons the placement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Placement
{
    public class PlacementOptionsUI : MonoBehaviour
    {
        private void Start()
        {
            var panel = transform.Find("Panel");

            var creator = LevelCreator.instance;
            creator.onModeChanged.AddListener((mode) =>
            {
                // The panel is visible only in Place mode. Until the first onModeChanged call, it
                // keeps whatever state the scene gave it.
                panel.gameObject.SetActive(mode == LevelCreatorMode.Place);
            });

            var confirm = panel.Find("Confirm").GetComponent<Button>();
            confirm.onClick.AddListener(() =>
            {
                // The gear id and pose are read before ConfirmPlacement, so they come from the
                // gear just confirmed, and the next copy starts exactly where that gear stands.
                var gearId = creator.placingGearId;
                var pos = creator.selectedGear.transform.position;
                var rot = creator.selectedGear.transform.rotation;
                creator.ConfirmPlacement();
                creator.StartPlacement(gearId, pos, rot);
            });

            var cancel = panel.Find("Cancel").GetComponent<Button>();
            cancel.onClick.AddListener(() =>
            {
                creator.CancelPlacement();
            });
        }
    }
}
