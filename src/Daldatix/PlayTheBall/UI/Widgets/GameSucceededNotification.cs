/*
 * Fills a level-success notification from its named children and hides it at the first drag end
 * while interactable, choosing the event from the drag's vertical direction.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Daldatix.PlayTheBall.UI.Widgets {

    /// <summary>
    /// 过关通知：上划进入下一关，下划重玩本关。
    /// </summary>
    public class GameSucceededNotification : MonoBehaviour, IDragHandler, IEndDragHandler {
        public UnityEvent onNextLevel;
        public UnityEvent onRestartLevel;

        /// <summary>
        /// While false, ending a drag neither hides the notification nor fires either event.
        /// </summary>
        private bool _interactable;

        public void Show(string levelName, uint stars, uint newStars, uint credits, bool interactable, bool showSwipeHint) {
            gameObject.SetActive(true);
            _interactable = interactable;

            // Each named child must be a direct child of this object; otherwise Find returns null
            // and the line throws.
            transform.Find("LevelName").GetComponent<Text>().text = levelName;
            transform.Find("Stars").GetComponent<Stars>().count = stars;
            var newStarsText = transform.Find("NewStars");
            // With zero new stars the label is hidden, but its text is still set.
            newStarsText.gameObject.SetActive(newStars > 0);
            newStarsText.GetComponent<Text>().text = "+" + newStars;
            transform.Find("Credits").GetComponent<Text>().text = credits.ToString();
            transform.Find("SwipeHint").gameObject.SetActive(showSwipeHint);
        }

        /// <summary>
        /// Left empty, yet implementing IDragHandler is what lets the EventSystem make this the
        /// drag target that receives OnEndDrag.
        /// </summary>
        public void OnDrag(PointerEventData eventData) {
        }

        public void OnEndDrag(PointerEventData eventData) {
            if (!_interactable)
                return;

            gameObject.SetActive(false);
            // Equal heights count as downward, so a drag that ends level with the press restarts
            // the level.
            if (eventData.position.y > eventData.pressPosition.y)
                onNextLevel.Invoke();
            else
                onRestartLevel.Invoke();
        }
    }
}
