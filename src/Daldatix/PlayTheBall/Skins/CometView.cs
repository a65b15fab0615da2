/*
 * As a showpiece, the comet hides its trail and gives its body particles a half-transparent white
 * start color.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.Skins
{
    public class CometView : SimpleSkinView
    {
        public override void InitializeAsShowpiece()
        {
            base.InitializeAsShowpiece();

            transform.Find("Trail").gameObject.SetActive(false);
            var body = transform.Find("Body").GetComponent<ParticleSystem>();

            var main = body.main;
            main.startColor = new ParticleSystem.MinMaxGradient(new Color(1, 1, 1, 0.5f));
        }
    }
}
