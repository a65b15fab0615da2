namespace Daldatix.PlayTheBall.UI.Views {

    /// <summary>
    /// 广告或购买进行时覆盖在界面上的等待视图。
    /// </summary>
    public class WaitingPanel : BaseUIView {
    }
}
