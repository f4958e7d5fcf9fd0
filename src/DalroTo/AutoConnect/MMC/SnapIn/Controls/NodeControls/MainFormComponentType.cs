namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
    /// <summary>Defines which content shall become visible for a <see cref="MainForm"/></summary>
    public enum MainFormComponentType
    {
        /// <summary>Show all</summary>
        All = 0,
        /// <summary>Just the list with event handlers</summary>
        Events,
        /// <summary>Just the list with templates and properties for these</summary>
        Templates,
        /// <summary>Just the preview for settings</summary>
        SettingsPreview
    }
}
