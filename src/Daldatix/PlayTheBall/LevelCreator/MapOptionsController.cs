/*
 * Connects the map panel's Save, Load, Clear and Play buttons to the level creator. Load and Clear
 * first ask for confirmation in a message box coroutine and act only when the user confirms.
 * Loading treats the system clipboard as map JSON; if LoadMap throws, the user is offered a retry,
 * which reads the clipboard again without asking for confirmation first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Daldatix.PlayTheBall.LevelCreator.Widgets;

namespace Daldatix.PlayTheBall.LevelCreator
{
    public class MapOptionsController : MonoBehaviour
    {
        private void Awake()
        {
            // Reads the singleton during Awake, so the LevelCreator must already have assigned it.
            var editor = LevelCreator.instance;

            transform.Find("Save").GetComponent<Button>()
                .onClick.AddListener(() =>
            {
                editor.SaveMap();
            });

            transform.Find("Load").GetComponent<Button>()
                .onClick.AddListener(() =>
            {
                StartCoroutine(DoLoadMapFromClipboard(true));
            });

            transform.Find("Clear").GetComponent<Button>()
                .onClick.AddListener(() =>
            {
                StartCoroutine(DoClearMap());
            });

            transform.Find("Play").GetComponent<Button>()
                .onClick.AddListener(() =>
            {
                editor.StartPlay();
            });
        }

        private IEnumerator DoLoadMapFromClipboard(bool confirm = false)
        {
            if (confirm)
            {
                var confirmResult = new MessageBoxResult();
                // Yielding the message box enumerator runs it inside this coroutine, and confirmed
                // is read from the result object after it returns.
                yield return LevelCreator.instance.ShowMessageBox("是否确定要从剪切板中读取地图？", confirmResult);

                if (!confirmResult.confirmed) yield break;
            }

            // Used only to fetch the current clipboard text.
            var editor = new TextEditor();
            editor.Paste();
            editor.SelectAll();
            
            var succeeded = true;
            // Any exception from LoadMap counts as invalid map data. The retry prompt is yielded
            // outside the try block because C# does not allow yield return inside a try that has a
            // catch clause.
            try
            {
                LevelCreator.instance.LoadMap(editor.text);
            }
            catch
            {
                succeeded = false;
            }

            if (!succeeded)
            {
                var tryAgainResult = new MessageBoxResult();
                yield return LevelCreator.instance.ShowMessageBox("地图数据无效，是否重试？（请确保剪切板中有有效的地图数据。）", tryAgainResult);

                if (tryAgainResult.confirmed)
                {
                    // Retries nest without the confirm step, and they repeat until the data loads
                    // or the user declines.
                    yield return DoLoadMapFromClipboard();
                }
            }
        }

        private IEnumerator DoClearMap()
        {
            var result = new MessageBoxResult();
            yield return LevelCreator.instance.ShowMessageBox("是否真的要清空地图？", result);

            if (result.confirmed)
            {
                LevelCreator.instance.ClearMap();
            }
        }
    }
}
