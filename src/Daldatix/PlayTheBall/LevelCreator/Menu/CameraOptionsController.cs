/*
 * Drives the level creator's camera from the camera options panel. A button switches between side
 * and top view and relabels itself for the new view, and a slider sets cameraDistance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Menu
{
    public class CameraOptionsController : MonoBehaviour
    {
        private Slider _distanceValue;

        private void Start()
        {
            var levelCreator = LevelCreator.instance;

            var viewAngleBtn = transform.Find("ViewAngle");
            var viewAngleBtnText = viewAngleBtn.Find("Text").GetComponent<Text>();
            viewAngleBtn.GetComponent<Button>().onClick.AddListener(() => 
            {
                if (levelCreator.viewAngle == ViewAngle.Side)
                {
                    levelCreator.viewAngle = ViewAngle.Top;
                    viewAngleBtnText.text = "顶视";
                }
                else
                {
                    levelCreator.viewAngle = ViewAngle.Side;
                    viewAngleBtnText.text = "侧视";
                }
            });

            // The slider starts at the current distance, and each later move sets the distance on
            // every camera.
            _distanceValue = transform.Find("DistanceValue").GetComponent<Slider>();
            _distanceValue.value = levelCreator.cameraDistance;
            _distanceValue.onValueChanged.AddListener((value) => 
            {
                levelCreator.cameraDistance = value;
            });
        }

        /// <summary>
        /// Re-syncs the slider whenever the panel is shown, because loading a map can change
        /// cameraDistance. The null check skips the first enable, which comes before Start has
        /// found the slider.
        /// </summary>
        private void OnEnable()
        {
            if (_distanceValue == null) return;
            _distanceValue.value = LevelCreator.instance.cameraDistance;
        }
    }
}
