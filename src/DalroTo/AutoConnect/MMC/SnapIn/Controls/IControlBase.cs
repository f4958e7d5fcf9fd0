namespace DalroTo.AutoConnect.MMC.SnapIn.Controls
{
    using System;

    /// <summary>
    /// Lets a parent refresh any control without knowing its concrete type.
    /// </summary>
    public interface IControlBase
    {
        /// <summary>Refreshes the controlbase's content irrespective of where it is embedded in the control hierarchy</summary>
        void Refresh(EventArgs args);
    }
}
