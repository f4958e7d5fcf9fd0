namespace DalroTo.AutoConnect.MMC.Data.Binding
{
    using System;
    using System.Xml.Serialization;
    using DalroTo.MMC.CoreUI.Types;
    using DalroTo.AutoConnect.MMC.Types;
    using DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls;
    using DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages;

    /// <summary>
    /// Direction in which a control mapping is applied
    /// </summary>
    [Flags]
    public enum ControlMappingAction
    {
        /// <summary>
        /// These are flags, so Read | Write (3) means both directions, and 0 sets neither flag.
        /// </summary>
        Read = 0x1,
        Write = 0x2
    }
    /// <summary>
    /// Special enum to mark certain default values
    /// which should have a different semantic inside the UI
    /// </summary>
    enum MetaValueOverrides
    {
        /// <summary>
        /// Given as NewValue of OverrideValueIf to give a setting the disabled meaning in the UI.
        /// </summary>
        Disable = 0x0
    }
}
