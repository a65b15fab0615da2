/*
 * A ball skin: its prefab and its price.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall
{
    public class SkinAsset : ScriptableObject
    {
        public enum Currency
        {
            Money,
            Crystal,
        }

        [Tooltip("皮肤的预制体。")]
        public GameObject prefab;

        [Tooltip("购买皮肤使用的货币。")]
        public Currency currency;

        [Tooltip("购买皮肤所需的数量。")]
        public uint amount;
    }
}
