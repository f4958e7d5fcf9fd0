namespace DalroTo.AutoConnect.MMC.SnapIn.Controls
{
    /// <summary>
    /// The two calls are asymmetric: OnShow comes after showing, while OnHide comes before hiding.
    /// </summary>
    public interface IStateChangeNotifyable
    {
        /// <summary>Notify that the element has been shown</summary>
        void OnShow();

        /// <summary>Notify that the element shall be hidden</summary>
        void OnHide();
    }
}
