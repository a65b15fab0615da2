/*
 * Shows count stars by activating the first count children and hiding the rest; for example, count
 * 2 leaves only children 0 and 1 active.
 */
using UnityEngine;

namespace Daldatix.PlayTheBall.UI.Widgets {

    public class Stars : MonoBehaviour {
        private uint _count;

        public uint count {
            get { return _count; }
            set {
                _count = value;
                for (int i = 0; i < transform.childCount; ++i)
                    transform.GetChild(i).gameObject.SetActive(i < value);
            }
        }
    }
}
