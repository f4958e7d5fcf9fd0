namespace DalroTo.AutoConnect.MMC.Data.GroupEditorHints
{
    using System.Windows.Forms;
    using DalroTo.AutoConnect.MMC.Data;
    using DalroTo.MMC.CoreUI.Types;
    using DalroTo.AutoConnect.MMC.Types;

    /// <summary>
    /// Gets informed during the lifetime of some
    /// repetetive controls
    /// </summary>
    public interface IGroupEditorHints
    {
        /// <summary>
        /// On some elements, a complex ui control needs to
        /// be generated/edited at runtime
        /// </summary>
        /// <returns>User control to include as custom editior</returns>
        Control GetComplexControl(EntityDataType type, RootEntity root, DataEntity dataSet, IHasDirtyState parent);

        /// <summary>
        /// If a special group needs a special tooltop for the add button,
        /// this can be achieved here
        /// </summary>
        /// <returns>Localized string</returns>
        string GetSpecialAddControlTooltip();

        /// <summary>
        /// If a complex control was returned from GetComplexControl,
        /// this funtion gets called from SyncToObject() to apply the
        /// data from the control to the data structure
        /// </summary>
        /// <returns>Also return true if the hint-handler was used, false if
        /// the normal handling of the group editor should take place</returns>
        bool ApplyDataToSource(EntityDataType type, Control prnt, RootEntity root, DataEntity source);

        /// <summary>
        /// Similar to the above. This function gets called before trying to persist
        /// the source data to control the data validation/verification
        /// </summary>
        /// <returns>Also return true if the hint-handler was used, false if
        /// the normal handling of the group editor should take place</returns>
        bool PrePersistToSource(EntityDataType type, RootEntity root, DataEntity source);

        /// <summary>
        /// If the user clicks the help-button near the user selection editor
        /// you can cancel the process here by returning false;
        /// </summary>
        bool HandleUserSelectionHelpRequest(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity currentGroup);


        /// <summary>
        /// If the user clicks the help-button near for single user selection
        /// you can cancel the process here by returning false;
        /// </summary>
        object HandleSingleUserSelectionHelpRequest(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity currentGroup);

        /// <summary>
        /// Alternative "Add" button function...
        /// Allows replacing the dropdown-menu with an alternative one
        /// </summary>
        bool SetupAlternativeAddElementMenuItem(ContextMenu parent, MenuItem mi, out bool bNeedsCell);

        /// <summary>
        /// Alternative "Add" button function...
        /// Allows changing the add icons and tooltips of the add and remove buttons
        /// </summary>
        bool SetupAlternativeAddElementTopMenuButton(Button btn);

        /// <summary>
        /// After an element was added and all bindings were established
        /// updated any other value
        /// </summary>
        bool OnAfterElementAdded(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity dataSet, DataEntity currentGroup);

        /// <summary>
        /// Takes the same five arguments as OnAfterElementAdded and IsReadyToPersist, so one
        /// implementation can check an element at each of these points.
        /// </summary>
        bool IsDataValid(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity dataSet, DataEntity currentGroup);

        /// <summary>After a selection hepler returns data we might want to make changes to it. Use this function</summary>
        bool IsReadyToPersist(EntityDataType type, BindingSourceList target, RootEntity root, DataEntity dataSet, DataEntity currentGroup);
    }
}
