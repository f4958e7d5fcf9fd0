namespace DalroTo.AutoConnect.MMC.Data.Binding
{
    using System;
    using System.Xml.Serialization;
    using DalroTo.MMC.CoreUI.Types;
    using DalroTo.AutoConnect.MMC.Types;

	/// <summary>
	/// Enum to distinguish between the each AutoConnect related WMI-Property
	/// </summary>
	public enum AutoConnectWmiPropertyType
	{
		/// <summary>
		/// Invalid property, should not be used
		/// </summary>
		Invalid,

		/// <summary>
		/// Possible DalroTo connection protocol
		/// </summary>
		[LocalizedDisplayName("SETTING_TransferProtocol")]
		[WmiPropertyName("Protocol")]
		[WmiStringMapping("VC", "VALUE_SettingGeneral_VC")]
		[WmiStringMapping("TCP", "VALUE_SettingGeneral_TCP")]
		[WmiStringMapping("*", "VALUE_SettingGeneral_Auto")]
		[WmiControlMapping("VC", true, "ProtoVC")]
		[WmiControlMapping("TCPIP", true, "ProtoTcp")]
		[WmiControlMapping("AUTO", true, "ProtoAuto")]
        [CopyableToRemote()]
		Protocol,

		/// <summary>
		/// Which AutoConnect events are written to the event log
		/// </summary>
		[LocalizedDisplayName("SETTING_LogAutoConnectEvents")]
		[WmiPropertyName("EventLogLevel")]
		[WmiStringMapping(3, new string[] { "LOGLEVEL_Errors", "LOGLEVEL_Warnings" })]
		[WmiStringMapping(5, new string[] { "LOGLEVEL_Errors", "LOGLEVEL_InformationS" })]
		[WmiStringMapping(7, new string[] { "LOGLEVEL_Errors", "LOGLEVEL_Warnings", "LOGLEVEL_InformationS" })]
		[WmiStringMapping("*", "LOGLEVEL_Errors")]
		[WmiControlMapping(new int[] { 2, 4 }, true, "LogWarn", "LogInfo", IsBitmask = true)]
        [CopyableToRemote()]
		Events,

		/// <summary>
		/// Possible Task that should be done when events occur
		/// </summary>
		[LocalizedDisplayName("SETTING_Create_DeletePrinter")]
		[WmiMultiplePropertyNames(@"{0},{1}", "ListenToWTS", "ListenToWTSOnDisconnect")]
		[WmiStringMapping(@"1,0", "VALUE_Create_DeletePrinter_Logon_Logoff")]
		[WmiStringMapping(@"1,1", new char[] { ' ' }, "VALUE_Create_DeletePrinter_Logon_Logoff", "VALUE_Create_DeletePrinter_Connect_Disconnect")]
        [WmiStringMapping(@"*", "VALUE_No")]
		[JumpToControl("AutoCreateLogOnLogOff")]
        [CopyableToRemote(OverridePropertyName = "ListenToWTS")]
        [CopyableToRemote(OverridePropertyName = "ListenToWTSOnDisconnect")]
		AutoCreatePrinters,

		/// <summary>
		/// Add printer on LogOn/LogOff
		/// </summary>
		[WmiPropertyName("ListenToWTS")]
		[WmiControlMapping(1, true, "AutoCreateLogOnLogOff")]
		[WmiControlMapping(0, false, "AutoCreateLogOnLogOff")]
		AutoCreatePrinters_LogOnLogOff,

		/// <summary>
		/// Add printer on reconnect/disconnect
		/// </summary>
		[WmiPropertyName("ListenToWTSOnDisconnect")]
		[WmiControlMapping(1, true, "AutoCreateReconDiscon")]
		[WmiControlMapping(0, false, "AutoCreateReconDiscon")]
		AutoCreatePrinters_Disconnect,

		/// <summary>
		/// Possible strategy to add printers
		/// </summary>
		[LocalizedDisplayName("SETTING_AddPrintersFrom")]
		[WmiPropertyName("InstallOrder")]
		[WmiStringMapping(0, "EVENTDATA_NotApplicable")]
		[WmiStringMapping(1, "LINKTEXT_DPM", "LINKTEXT_MAP")]
		[WmiStringMapping(2, "LINKTEXT_MAP", "LINKTEXT_DPM")]
		[WmiStringMapping(3, "LINKTEXT_DPM")]
		[WmiStringMapping(4, "LINKTEXT_MAP")]
        [WmiStringMapping("*", "EVENTDATA_NotApplicable")]
		[JumpToControl("DisableDPM")]
		[WmiControlMapping(0, default(object), "DisableDPM", Action = 0)]
        [CopyableToRemote()]
		AddPrintersFrom,

		/// <summary>
		/// Use the auto connect database to load and store user
		/// based data
		/// </summary>
		[LocalizedDisplayName("SETTING_AutoSaveUserBasedSettings")]
		[WmiPropertyName("StoreUserSessionSettings")]
		[WmiStringMapping(new int[] { 4 }, new string[] { "VALUE_Yes"}, IsBitmask = true)]
		[WmiStringMapping(new int[] { 1 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 2 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 8 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 16 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 32 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 0 }, new string[] { "VALUE_No" }, IsBitmask = false)]
		[WmiControlMapping(new int[] { 4 }, true, "AutoSaveUserSettings", IsBitmask = true)]
        [CopyableToRemote()]
		AutoSaveUserBasedSettings,

		/// <summary>
		/// Allow users to modify printer settings through DalroTos 
		/// printer settings control
		/// </summary>
		[LocalizedDisplayName("SETTING_SelfServiceEnabled")]
		[WmiPropertyName("PrinterSelfService")]
		[WmiStringMapping(0, "VALUE_No")]
		[WmiStringMapping(1, "VALUE_Yes")]
		[WmiStringMapping("*", "EVENTDATA_NotApplicable")]
		[WmiControlMapping(1, true, "SelfService")]
		[WmiControlMapping(0, false, "SelfService")]
        [CopyableToRemote()]
		SelfServiceEnabled,

        /// <summary>
        /// Don't write back the default printer name to remote client
        /// </summary>
        [LocalizedDisplayName("SETTING_DisableSettingOfDefPrinter")]
        [CopyableToRemote()]
		[WmiPropertyName("DisableSettingOfDefPrinter")]
		[WmiStringMapping(0, "VALUE_Yes")]
		[WmiStringMapping(4, "VALUE_No")]
		[WmiStringMapping("*", "EVENTDATA_NotApplicable")]
		[WmiControlMapping(4, true, "DefaultNo")]
		[WmiControlMapping(0, true, "DefaultYes")]
		AutoConnectDefaultPrinter,

		/// <summary>
		/// Describes the way the user driven default printer setting works
		/// </summary>
		[LocalizedDisplayName("SETTING_UserDrivenDefaultPrinter")]
		[WmiMultiplePropertyNames(@"{0},{1}", "InstallOrder", "StoreUserSessionSettings")]
        [WmiStringMapping(@"0,[^1357]+", "EVENTDATA_NotApplicable")]
        [WmiStringMapping(@"1,[^1357]+", "VALUE_DefaultPrinter_ClientPreference")]
        [WmiStringMapping(@"[24]+,[^1357]+", "VALUE_DefaultPrinter_MAPPreference")]
		[WmiStringMapping(@".*,(1|3|5|7)", "VALUE_DefaultPrinter_UserDbPreference")]
		[WmiControlMapping(0, default(object), "RuleAdmin", Action = 0)]
		DefaultPrinter,

		/// <summary>
		/// Reads the same "{0},{1}" pair as DefaultPrinter (InstallOrder 2 and
		/// StoreUserSessionSettings 4 give "2,4"), but has a null display name and binds
		/// RuleAdminMap instead of RuleAdmin. Action = 0 sets neither the Read nor the Write flag
		/// of ControlMappingAction, as with RuleAdmin and DisableDPM.
		/// </summary>
		[LocalizedDisplayName(null)]
		[WmiMultiplePropertyNames(@"{0},{1}", "InstallOrder", "StoreUserSessionSettings")]
		[WmiControlMapping(0, default(object), "RuleAdminMap", Action = 0)]
		DefaultPrinterOther,

		/// <summary>
		/// StoreUserSessionSettings is a bitmask shared by several members: bit 1 binds RuleUserDb
		/// here, bit 2 binds RestoreUserDevmode and bit 4 binds AutoSaveUserBasedSettings. For
		/// example, 7 = 1 | 2 | 4 checks all three, and 5 = 1 | 4 leaves RestoreSettingsFromDb
		/// unchecked. DefaultPrinter also reads this value as the second half of its pair.
		/// </summary>
		[LocalizedDisplayName(null)]
		[WmiPropertyName("StoreUserSessionSettings")]
		[WmiControlMapping(new int[] { 1 }, true, "RuleUserDb", IsBitmask = true)]
		RestoreDefaultPrinterFromSource,

		/// <summary>
		/// Describes what access rights mapped printers that are
		/// installed to targeted users will have
		/// </summary>
		[LocalizedDisplayName("SETTING_PrinterAccessRigths")]
		[WmiMultiplePropertyNames(@"{0},{1}", "RightsWin2000", "RightsWin8")]
        [WmiStringMapping(@"207,210", "VALUE_PrinterAccessRigths_PrinterAndDocument")]
        [WmiStringMapping(@".*,210", "VALUE_PrinterAccessRigths_PrinterAndDocument")]
        [WmiStringMapping(@"207,.*", "VALUE_PrinterAccessRigths_PrinterAndDocument")]
        [WmiStringMapping(@"206,209", "VALUE_PrinterAccessRigths_Document")]
        [WmiStringMapping(@".*,209", "VALUE_PrinterAccessRigths_Document")]
        [WmiStringMapping(@"206,.*", "VALUE_PrinterAccessRigths_Document")]
        [WmiControlMapping(@".*,209", true, "RightsDoc", WriteablePropertyName = "RightsWin8", WriteablePropertyValue = 209, ExpectedControlValue = true)]
        [WmiControlMapping(@"206,.*", true, "RightsDoc", WriteablePropertyName = "RightsWin2000", WriteablePropertyValue = 206, ExpectedControlValue = true)]
        [WmiControlMapping(@".*,210", true, "RightsDocAndPrn", WriteablePropertyName = "RightsWin8", WriteablePropertyValue = 210, ExpectedControlValue = true)]
        [WmiControlMapping(@"207,.*", true, "RightsDocAndPrn", WriteablePropertyName = "RightsWin2000", WriteablePropertyValue = 207, ExpectedControlValue = true)]
        [CopyableToRemote(OverridePropertyName = "RightsWin2000")]
        [CopyableToRemote(OverridePropertyName = "RightsWin8")]
		UserAccessRights,

		/// <summary>
		/// Describes what TPAC scheme to use when mapping a
		/// printer to the client device
		/// </summary>
		[LocalizedDisplayName("SETTING_PrinterNameContains")]
        [CopyableToRemote(OverridePropertyName = "ConnectToClient")]
        [CopyableToRemote(OverridePropertyName = "TPACScheme")]
		[WmiMultiplePropertyNames(@"{0},{1}", "ConnectToClient", "TPACScheme")]
		[WmiStringMapping(@"ClientAddress,$", "VALUE_PrinterNameContains_ClientIPAddress")]
		[WmiStringMapping(@"(AUTO|Auto|auto),\%N \(s\%S\)$", "VALUE_PrinterNameContains_SessionId")]
		[WmiStringMapping(@".*,$", "VALUE_PrinterNameContains_ClientName")]
		[WmiControlMapping(@".*,\%N \(s\%S\)$", true, "NameSessionId", WriteablePropertyName = "TPACScheme", WriteablePropertyValue = @"%N (s%S)", WriteablePropertyValueNegated = "", ExpectedControlValue = true)]
		[WmiControlMapping(@"", true, "NameSessionId", Action = ControlMappingAction.Write, WriteablePropertyName = "ConnectToClient", WriteablePropertyValue = "AUTO", ExpectedControlValue = true)]
		[WmiControlMapping(@"ClientAddress,.*", true, "NameIP", WriteablePropertyName = "ConnectToClient", WriteablePropertyValue = "ClientAddress", ExpectedControlValue = true)]
		[WmiControlMapping(@"", true, "NameIP", Action = ControlMappingAction.Write, WriteablePropertyName = "TPACScheme", WriteablePropertyValue = "", ExpectedControlValue = true)]
		[WmiControlMapping(@"(AUTO|Auto|auto),.*", true, "NameClient", WriteablePropertyName = "ConnectToClient", WriteablePropertyValue = "AUTO", ExpectedControlValue = true)]
		[WmiControlMapping(@"", true, "NameClient", Action = ControlMappingAction.Write, WriteablePropertyName = "TPACScheme", WriteablePropertyValue = "", ExpectedControlValue = true)]
		[WmiControlMapping(@".*,$", true, "NameIpOrName", WriteablePropertyName = "TPACScheme", WriteablePropertyValue = @"")]
		PrinterNameContains,

		/// <summary>
		/// Switches the inheritance of client printer properties on or off
		/// </summary>
		[LocalizedDisplayName(null)]
		[WmiPropertyName("PrinterProperties")]
		[WmiControlMapping(1, true, "Inherit")]
		[WmiControlMapping(0, false, "Inherit")]
        [CopyableToRemote()]
		PrinterPropertiesSwitch,

		/// <summary>
		/// Describes what client printer properties to use when mapping a printer
		/// </summary>
		[LocalizedDisplayName("SETTING_UseClientPrinterSettings")]
		[OverrideValueIf(Property = "PrinterProperties", HasValue = 0, NewValue = MetaValueOverrides.Disable)]
		[WmiPropertyName("PrinterPropertyFlags")]
		[WmiStringMapping(new int[] {	1,
									        4,
									        8,
									        16,
									        32,
									        1792 }, new string[] { "VALUE_PrinterSettings_PaperSize",
														        "VALUE_PrinterSettings_PaperSource",
														        "VALUE_PrinterSettings_Resolution",
														        "VALUE_PrinterSettings_Duplex",
														        "VALUE_PrinterSettings_Color",
                                    "VALUE_PrinterSettings_Finishing" }, IsBitmask = true)]
		[WmiControlMapping(new int[] {	1,
									        4,
									        8,
									        16,
									        32,
                          1792 }, true,
			new string[] {  "Paper",
						      "Source",
						      "Quality",
						      "PrintDual",
						      "Color",
						      "Finishing" }, IsBitmask = true)]
		[CopyableToRemote()]
		InheritClientPrinterSettings,

		/// <summary>
		/// Should the client printer's comments and location be inherited to the mapped printer's settings
		/// </summary>
		[LocalizedDisplayName("SETTING_MapClientPrinterCommAndLoc")]
		[WmiPropertyName("CommentMode")]
		[WmiStringMapping(2, "VALUE_Yes")]
		[WmiStringMapping("*", "VALUE_No")]
		[WmiControlMapping(new int[] { 2 }, true, "CommentsAndLoc", IsBitmask = true)]
        [CopyableToRemote()]
		ShowClientPrnComment,

		/// <summary>
		/// Should the device settings set by the user be saved and used for later connect processes to restore the last user settings
		/// </summary>
		[LocalizedDisplayName("SETTING_RestoreUserDevmode")]
		[WmiPropertyName("StoreUserSessionSettings")]
		[WmiStringMapping(new int[] { 2 }, new string[] { "VALUE_Yes" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 1 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 4 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 8 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 16 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 32 }, new string[] { "VALUE_No" }, IsBitmask = true)]
		[WmiStringMapping(new int[] { 0 }, new string[] { "VALUE_No" }, IsBitmask = false)]
		[WmiControlMapping(new int[] { 2 }, true, "RestoreSettingsFromDb", IsBitmask = true)]
		RestoreUserDevmode,

		/// <summary>
		/// Defines the absolute maximum number of failed mappings
        /// that will be written to a client 
		/// </summary>
		[LocalizedDisplayName("SETTING_HighAvailFailThreshold")]
		[WmiPropertyName("MaxAllowedFailedMappings")]
		[WmiControlMapping(default(string), default(object), "MaxAllowedFailedMappings", ExpectedControlValue = 0)]
        [CopyableToRemote()]
		HighAvailFailThreshold,

		/// <summary>
		/// Defines the GPO-based path to the central HA database
		/// </summary>
		[LocalizedDisplayName("SETTING_HighAvailMappingDS")]
		[QuickWatchHint(15, Format = QuickWatchHintAttribute.FormatType.Path)]
		[WmiPropertyName("DatabaseConnectionString")]
		[WmiControlMapping(default(string), default(object), "GlobalDbPath", ExpectedControlValue = 0)]
        [CopyableToRemote()]
		GlobalDataSourceConnectionString,

		/// <summary>
		/// Defines the GPO-based path to the global user database
		/// </summary>
		[LocalizedDisplayName("SETTING_UserConfigDS")]
		[QuickWatchHint(15, Format = QuickWatchHintAttribute.FormatType.Path)]
		[WmiPropertyName("UserDatabaseConnectionString")]
		[WmiControlMapping(default(string), default(object), "UserDbPath", ExpectedControlValue = 0)]
        [CopyableToRemote()]
		UserDataSourceConnectionString,

		/// <summary>
		/// Defines how to behave in case of a printer failure
		/// on the device (re-map or enumerate connectable printers from server)
		/// </summary>
		[LocalizedDisplayName("SETTING_HighAvailAutoRemap")]
		[WmiPropertyName("AutoRemappingEnabled")]
		[WmiStringMapping(1, "VALUE_Yes")]
		[WmiStringMapping("*", "VALUE_No")]
		[WmiControlMapping(1, true, "AutoReconnPrnSrv")]
		[WmiControlMapping(0, false, "AutoReconnPrnSrv")]
        [CopyableToRemote()]
		HighAvailAutoRemapOnFailure,

		/// <summary>
		/// Describes how long Windows will wait when adding a new printer before it
		/// asumes he the printer can't be created (in seconds)
		/// </summary>
		[LocalizedDisplayName("SETTING_HighAvailFailDetectTimeOut")]
		[WmiPropertyName("AddPrinterConnectionTimeout")]
		[WmiControlMapping(default(string), default(object), "FailDetectTimeOut", ExpectedControlValue = 0)]
        [CopyableToRemote()]
		HighAvailFailDetectTimeOut,
    }
}
