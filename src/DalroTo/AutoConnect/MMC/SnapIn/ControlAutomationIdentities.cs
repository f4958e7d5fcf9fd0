// ReSharper disable InconsistentNaming
namespace DalroTo.AutoConnect.MMC.SnapIn
{
    /// <summary>
    /// Braced GUID strings kept as compile-time constants, grouped by the control named in each
    /// region. Each use compiles in the literal text, so a string comparison against one must match
    /// the braces and upper-case hex exactly.
    /// </summary>
    class ControlAutomationIdentities
    {
        #region TargetGroupEditorControl
       
        /// <summary>
        /// Target group editor values; each of the six is distinct from every other value in this
        /// class.
        /// </summary>
        public const string NameTargetGroupEditorTextBoxPrintServer = "{AF50C405-C6EC-40DD-BB32-3CAA8F445DBF}";
        public const string NameTargetGroupEditorComboBoxHighAvail = "{46BC6DAE-F234-4675-959E-AF509BC06CC2}";
        public const string NameTargetGroupEditorLabelDescription = "{5C8C7AAA-8A0F-4195-8D3E-9058CFC9933C}";
        public const string NameTargetGroupEditorRadioButtonPrintServer = "{B684AB0C-3631-44BF-B083-D2B5670724B4}";
        public const string NameTargetGroupEditorRadioButtonHighAvailPrintServer = "{085BC4B8-9E0E-4DE2-8278-F8B5B379455F}";
        public const string NameTargetGroupEditorLayoutPanelLeft = "{D736A390-B120-4E01-91FF-A79A34A06FF4}";
        #endregion

        #region GroupsFormControl

        /// <summary>
        /// Groups form values: two grids plus six buttons (add, edit, copy, remove, refresh,
        /// resync), each with its own value.
        /// </summary>
        public const string NameGroupsFormControlGridIp = "{F7D43A52-10FA-45AD-80D6-A18852FD8277}";
        public const string NameGroupsFormControlGridTarget = "{2EBED629-5373-4DEC-A6AD-C11C3290387A}";
        public const string NameGroupsFormControlButtonGroupAdd = "{475CA8C5-23B0-4F88-84AC-1B513082D913}";
        public const string NameGroupsFormControlButtonGroupEdit = "{493A2565-8617-4248-9AD7-18823E9CC194}";
        public const string NameGroupsFormControlButtonGroupCopy = "{5095C6F1-5823-4BAD-AA70-2AE47A21A3D9}";
        public const string NameGroupsFormControlButtonGroupRemove = "{2F41D8E9-8BC1-41BF-8071-870165608827}";
        public const string NameGroupsFormControlButtonGroupRefresh = "{0ABDC63C-1A72-48A7-BA8A-D01B7E48DB87}";
        public const string NameGroupsFormControlButtonGroupResync = "{F63A7CB6-2EBA-47F9-831C-D66F17A39C02}";
        #endregion

        #region MainFormControl (LogNode)
        /// <summary>
        /// The region label ties these to the log node: three level check boxes, a numeric time
        /// amount and a time-period combo box.
        /// </summary>
        public const string NameMainFormControlCheckBoxError = "{84A794C6-B91E-418B-9999-CA81B4C57FEC}";
        public const string NameMainFormControlCheckBoxWarn = "{9EAF5209-2268-4946-901F-96EF5AB76280}";
        public const string NameMainFormControlCheckBoxInfo = "{D1CB45D3-A954-4392-AF5F-DEAEEA1209B9}";
        public const string NameMainFormControlNumUpDownTime = "{86388C51-967A-4912-AEB7-7CDD74505D0D}";
        public const string NameMainFormControlComboBoxTimePeriod = "{353CAAA9-478F-4B09-91DC-789EAE45CC3F}";
        #endregion

        #region PreviewGridFormControl
        /// <summary>
        /// Only two values belong to the preview grid form control.
        /// </summary>
        public const string NamePreviewGridFormControlMapAdditionalPrinters = "{26AE8E23-D91D-450C-BD62-93B57C0C3D5B}";
        public const string NamePreviewGridFormControlDynamicPrinterMatrix = "{CB426AF9-687B-4C6B-A7E5-07D80BCDBA89}";
        #endregion

        #region HighAvailFormControl
        /// <summary>
        /// These high availability group actions share action names with the groups form buttons
        /// but not their values, so a lookup by value tells the two forms apart.
        /// </summary>
        public const string NameHighAvailFormControlGroupEdit = "{0DBB0D0F-A677-45F1-B160-DE0F4E356963}";
        public const string NameHighAvailFormControlGroupCopy = "{B52E3E2A-A3D4-401B-AFAF-5050845EDC73}";
        public const string NameHighAvailFormControlGroupRemap = "{99EA1AA3-BCB9-4AA6-A49B-EE556F3BD409}";
        public const string NameHighAvailFormControlGroupRemove = "{69E22E69-2818-4EC4-B3AB-F16F7244B32B}";
        public const string NameHighAvailFormControlGroupRefresh = "{7CC2A3EB-F6EF-4AA2-A5BF-1DD3AC2B333E}";
        #endregion

        #region AutoConnectFilterableGridView
        /// <summary>
        /// Grid, search text box, filter button and filter panel of the filterable grid view.
        /// </summary>
        public const string NameAutoConnectFilterableGridViewGrid = "{A4D24FFB-B9DF-4E73-806D-14C05FED41C2}";
        public const string NameAutoConnectFilterableGridViewTextSearch = "{ACDCEDE4-5208-463F-BBCE-323B9EED6836}";
        public const string NameAutoConnectFilterableGridViewButtonFilters = "{5588B6B1-37E3-4706-BCC0-BDAF1B67849D}";
        public const string NameAutoConnectFilterableGridViewPanelFilter = "{84D6820A-C727-469F-A90C-B9257D449600}"; 
        #endregion

        #region GroupEditor
        /// <summary>
        /// The remove, move-up, move-down and insert values here are the same strings used by the
        /// mapping editor's constants of the same action names.
        /// </summary>
        public const string NameGroupEditorButtonSpecialAdd = "{3B7A585B-B852-4356-9B21-C95B91CCFDC2}";
        public const string NameGroupEditorButtonAddBottom = "{C30ADD11-12AF-4FF4-8AC0-7E3DBA1332BE}";
        public const string NameGroupEditorButtonRemove = "{7AF95AAB-8614-462C-98A0-9AF81A70BACE}";
        public const string NameGroupEditorButtonMoveUp = "{9D5A1912-93CD-4FED-BAF4-EF31220B4B96}";
        public const string NameGroupEditorButtonMoveDown = "{58663081-67FE-478C-B5B8-063CC5751E3D}";
        public const string NameGroupEditorButtonInsert = "{8422E58D-A56B-4ABB-A179-6C57705F5F88}"; 
        #endregion

        #region MappingEditor
        /// <summary>
        /// Add-below and add-above have values of their own, unlike the next four constants.
        /// </summary>
        public const string NameMappingEditorButtonAddBelow = "{14FCF66C-B19C-4B65-A794-164E421AC855}";
        public const string NameMappingEditorButtonAddAbove = "{03495FE2-A446-4F47-98D2-D6D07447F91D}";
        /// <summary>
        /// Equal to the group editor's remove, move-up, move-down and insert values, so a search by
        /// any of these four strings can match a control in either editor.
        /// </summary>
        public const string NameMappingEditorButtonRemove = "{7AF95AAB-8614-462C-98A0-9AF81A70BACE}";
        public const string NameMappingEditorButtonMoveUp = "{9D5A1912-93CD-4FED-BAF4-EF31220B4B96}";
        public const string NameMappingEditorButtonMoveDown = "{58663081-67FE-478C-B5B8-063CC5751E3D}";
        public const string NameMappingEditorButtonInsert = "{8422E58D-A56B-4ABB-A179-6C57705F5F88}";
        public const string NameMappingEditorButtonImport = "{DE291358-FD49-40B8-AF87-69C9FC279BB7}";
        public const string NameMappingEditorButtonAddSpecial = "{86B8498C-1391-45AA-B0DB-0351E805B6AE}";
        #endregion

    }
}
