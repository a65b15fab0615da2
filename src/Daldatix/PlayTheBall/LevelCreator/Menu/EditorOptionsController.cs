/*
 * Lets the ShowGrid toggle switch the ground between gridMaterial and the material it had when
 * Start ran.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.LevelCreator.Menu
{
    public class EditorOptionsController : MonoBehaviour
    {
        public Material gridMaterial;

        public void Start()
        {
            var groundRenderer = GameObject.FindWithTag("Ground").GetComponent<Renderer>();
            // Captured once at Start, so turning the grid off restores the ground's own material.
            var defaultGroundMat = groundRenderer.sharedMaterial;

            transform.Find("ShowGrid").GetComponent<Toggle>().onValueChanged.AddListener((toggled) =>
            {
                groundRenderer.sharedMaterial = toggled ? gridMaterial : defaultGroundMat;
            });
        }
    }
}
