/*
 * Keeps one current view among the controller's child views, plus a stack of earlier views the
 * user can go back to. NavigateTo pushes the current view and hides it. Overlay pushes it but
 * leaves it visible underneath. BackToLastView pops the top entry and shows it, and
 * ClearAndNavigateTo empties the stack first. Each of these ends in SetView, which raises the old
 * view's onExit, then the new view's onEnter, then onCurrentViewChanged, and finally calls Show.
 * Views are found by type among the controller's descendants, inactive ones included, and a static
 * accessor lets other code reach the controller and run coroutines on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Daldatix.PlayTheBall.UI {

    /// <summary>
    /// 控制 UI 中视图的切换。
    /// </summary>
    public class UIController : MonoBehaviour {
        /// <summary>
        /// 单例。
        /// 可以通过此属性获取当前 UI 控制器，而不需要调用 
        /// <see cref="GameObject.FindObjectOfType{UIController}()"/>。
        /// </summary>
        public static UIController instance {
            get {
                // Looks up the controller in the scene on first access and caches it. If there is
                // none, the lookup gives null and is repeated on the next access. A destroyed
                // controller also compares equal to null under Unity's rules, so a replacement
                // would be found.
                if (_instance == null) {
                    _instance = FindObjectOfType<UIController>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 当前 UI 显示的视图。
        /// </summary>
        public BaseUIView currentView { get; private set; }

        /// <summary>
        /// 返回当前导航栈。
        /// </summary>
        public IReadOnlyCollection<BaseUIView> viewHistory {
            // Exposes the stack read-only. Enumeration runs from the most recently pushed view
            // downward.
            get { return _viewHistory; }
        }

        /// <summary>
        /// <see cref="currentView"/> 已经被切换后调用。
        /// 参数依次为旧视图及新视图。
        /// </summary>
        [System.Serializable]
        public class CurrentViewChangedEvent : UnityEvent<BaseUIView, BaseUIView> { }

        [Tooltip("主菜单视图。")]
        public BaseUIView mainMenu;

        /// <summary>
        /// Raised by SetView after the new view is active and has received onEnter, but before its
        /// Show call.
        /// </summary>
        public CurrentViewChangedEvent onCurrentViewChanged;

        /// <summary>
        /// <see cref="instance"/> 对应的本地实例。
        /// </summary>
        private static UIController _instance;

        /// <summary>
        /// 当前导航栈。
        /// </summary>
        private Stack<BaseUIView> _viewHistory = new Stack<BaseUIView>();

        /// <summary>
        /// 在 UI 上下文下启动一个协程。
        /// </summary>
        /// <param name="coroutine">要启动的协程。</param>
        /// <returns>启动得到的协程。</returns>
        public static Coroutine StartUICoroutine(IEnumerator coroutine) {
            // Runs the coroutine on the controller's own object, so it does not depend on the
            // calling view's object staying active; Unity stops the coroutines of objects that
            // become inactive.
            return instance.StartCoroutine(coroutine);
        }

        /// <summary>
        /// 停止 UI 上下文下的指定协程。
        /// </summary>
        /// <param name="coroutine">要停止的协程。</param>
        public static void StopUICoroutine(Coroutine coroutine) {
            // Needs a handle returned by StartUICoroutine, because the coroutine belongs to the
            // controller rather than to the caller.
            instance.StopCoroutine(coroutine);
        }

        /// <summary>
        /// 将指定视图添加到导航栈中。
        /// </summary>
        /// <typeparam name="TView">要显示的视图。</typeparam>
        public void AddHistory<TView>() where TView : BaseUIView {
            var view = GetView<TView>();
            AddHistory(view);
        }

        /// <summary>
        /// 将指定视图添加到导航栈中。
        /// </summary>
        /// <param name="view">要添加的视图。</param>
        public void AddHistory(BaseUIView view) {
            // Pushes without touching or hiding the current view, so the pushed view becomes the
            // target of the next BackToLastView.
            _viewHistory.Push(view);
        }

        /// <summary>
        /// 清空导航栈并导航到主视图。
        /// </summary>
        public void BackToMainView() {
            ClearAndNavigateTo(mainMenu);
        }

        /// <summary>
        /// 清空导航栈并导航到指定视图。
        /// </summary>
        /// <typeparam name="TView">要显示的视图。</typeparam>
        public void ClearAndNavigateTo<TView>() where TView : BaseUIView {
            // Resolves the view the same way GetView does, including inactive children.
            var view = GetComponentInChildren<TView>(true);
            ClearAndNavigateTo(view);
        }

        /// <summary>
        /// 清空导航栈并导航到指定视图。
        /// </summary>
        /// <param name="view">要显示的视图。</param>
        public void ClearAndNavigateTo(BaseUIView view) {
            // Hides every stacked view whose own active flag is still set, so views left visible
            // under overlays are closed before the stack is forgotten.
            HideAllHistory();
            _viewHistory.Clear();
            // If the target is already current, it stays shown and no events fire. Example: with
            // main menu M current and X stacked, ClearAndNavigateTo(M) hides X, empties the stack
            // and leaves M as it is.
            if (view != currentView) {
                SetView(view, hidePreviousView: true);
            }
        }

        /// <summary>
        /// 导航到指定视图。
        /// </summary>
        /// <typeparam name="TView">要显示的视图。</typeparam>
        public void NavigateTo<TView>() where TView : BaseUIView {
            var view = GetView<TView>();
            NavigateTo(view);
        }

        /// <summary>
        /// 导航到指定视图。
        /// </summary>
        /// <param name="view">要显示的视图。</param>
        public void NavigateTo(BaseUIView view) {
            // Navigating to the view already shown does nothing, so that view is not pushed onto
            // its own stack.
            if (view == currentView)
                return;
            // On the first navigation there is no current view, so nothing is pushed and there is
            // nothing to go back to.
            if (currentView != null)
                _viewHistory.Push(currentView);
            SetView(view, hidePreviousView: true);
        }

        /// <summary>
        /// 覆盖在当前视图上显示指定视图。
        /// </summary>
        /// <typeparam name="TView">要显示的视图。</typeparam>
        public void Overlay<TView>() where TView : BaseUIView {
            var view = GetView<TView>();
            Overlay(view);
        }

        /// <summary>
        /// 覆盖在当前视图上显示指定视图。
        /// </summary>
        /// <param name="view">要显示的视图。</param>
        public void Overlay(BaseUIView view) {
            // The covered view stays visible and is pushed. A later BackToLastView hides the
            // overlay and makes the covered view current again.
            if (currentView != null)
                _viewHistory.Push(currentView);
            SetView(view, hidePreviousView: false);
        }

        /// <summary>
        /// 获取指定类型的视图。
        /// </summary>
        /// <typeparam name="TView">要获取的视图的类型。</typeparam>
        /// <returns>对应该类型的视图。</returns>
        public TView GetView<TView>() where TView : BaseUIView {
            // Searches the controller's descendants, inactive ones included, and returns the first
            // match of that type, or null when there is none.
            return GetComponentInChildren<TView>(true);
        }

        /// <summary>
        /// 切换到上一视图。
        /// </summary>
        public void BackToLastView() {
            // With an empty stack the call is ignored and the current view stays.
            if (_viewHistory.Count == 0)
                return;

            // The current view is hidden and dropped rather than pushed, so repeated calls walk
            // the stack down until it is empty.
            var view = _viewHistory.Pop();
            SetView(view, hidePreviousView: true);
        }

        /// <summary>
        /// 将所有导航历史中的视图标记为隐藏。
        /// </summary>
        private void HideAllHistory() {
            foreach (var view in _viewHistory) {
                // Checks the view's own active flag, so views already deactivated are not hidden
                // again.
                if (view.gameObject.activeSelf) {
                    view.Hide();
                }
            }
        }

        /// <summary>
        /// 设置当前视图。
        /// </summary>
        /// <param name="view">要显示的视图。</param>
        /// <param name="hidePreviousView">是否隐藏现存的视图。</param>
        private void SetView(BaseUIView view, bool hidePreviousView = true) {
            BaseUIView prevView = currentView;
            if (prevView != null) {
                // The outgoing view learns its successor before it is hidden. GamePanelView uses
                // this to stop physics when the pause or tip purchase view takes over.
                prevView.onExit.Invoke(view);
                if (hidePreviousView) {
                    prevView.Hide();
                }
            }
            currentView = view;

            // 将当前视图移动到视图组的最后。
            currentView.transform.SetSiblingIndex(transform.childCount);

            // When the previous view is hidden, it is moved last as well and so ends up after the
            // new view in sibling order; in Unity UI, later siblings draw on top.
            if (hidePreviousView && prevView != null) {
                prevView.transform.SetSiblingIndex(transform.childCount);
            }

            // Activated before onEnter and Show, so those handlers run on an active object.
            currentView.gameObject.SetActive(true);
            currentView.onEnter.Invoke(prevView);
            onCurrentViewChanged.Invoke(prevView, currentView);
            // 让视图根据自身需要自行显示。
            currentView.Show();
        }
    }
}
