using UnityEngine;

namespace Daldatix.PlayTheBall.Gears
{
    /// <summary>
    /// 
    /// Simple Object View
    /// Unity component
    /// 
    /// Play the simple object collide sound when it is touched by the player
    /// 
    /// </summary>
    public class SimpleObjectView : MonoBehaviour
    {
        private void Awake()
        {
            SimpleObject simpleObject = GetComponentInParent<SimpleObject>();

            simpleObject.onCollide.AddListener(OnCollide);
        }

        private void OnCollide(Collision collision)
        {
            GameAudios.instance.simpleObject_Collide.Play();
        }
    }
}
