/*
 * Info panel that copies a fixed account name to the system clipboard through a TextEditor, then
 * shows a fixed hint text for three seconds before hiding it. The hint widget is found by child
 * name in Awake. The coroutine runs on this view and stops if its object is deactivated first.
 */
using Daldatix.PlayTheBall.UI.Widgets;
using System.Collections;
using UnityEngine;

namespace Daldatix.PlayTheBall.UI.Views {

    public class InfoPanelView : BaseUIView, IBackgroundView {
        public Color backgroundColor { get; } = new Color(0.74509805f, 0.74509805f, 0.74509805f, 0.3019608f);

        private TextHint _hint;

        protected override void Awake() {
            base.Awake();

            _hint = transform.Find("Hint").GetComponent<TextHint>();
        }

        public void CopyWeixinID() {
            var textEditor = new TextEditor() {
                text = "sampleaccount",
            };
            textEditor.SelectAll();
            textEditor.Copy();

            StartCoroutine(ShowHint());
        }

        private IEnumerator ShowHint() {
            _hint.Show("公众号名称已经保存到您剪切板中，请打开微信并搜索此公众号。");
            yield return new WaitForSeconds(3f);
            _hint.Hide();
        }
    }
}
