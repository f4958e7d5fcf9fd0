/*
 * Enumerations for the console's entity kinds, failure causes, printer capabilities, server
 * grouping and status, and special target strings. Members tagged with LocalizedDisplayName carry
 * a localization key for their display text, while untagged members carry none. Every value is
 * written out explicitly, so the numbers stay the same even if members are reordered.
 */
using System;
using System.ComponentModel;

namespace DalroTo.AutoConnect.MMC.Types
{
   public enum EntityDataType
   {
      /// <summary>
      /// Generic, and each member from Addresses onward, has no display name attribute.
      /// </summary>
      Generic = 0,
      [LocalizedDisplayName("EDITOR_ServerGroups")]
      ServerGroups = 1,
      [LocalizedDisplayName("EDITOR_AddressGroups")]
      AddressGroups = 2,
      [LocalizedDisplayName("EDITOR_PrinterGroups")]
      TargetGroups = 3,
      [LocalizedDisplayName("LINKTEXT_MAP")]
      MapAdditionalPrinters = 4,
      [LocalizedDisplayName("LINKTEXT_DPM")]
      DynamicPrinterMatrix = 5,
      Addresses = 6,
      Targets = 7,
      Servers = 8,
      Templates = 9,
      Events = 10,
      EventPrinters = 11,
      Printers = 12,
      GroupPolicy = 13
   }

   public enum FailReason
   {
      SpoolerCheck = 0,
      WMI = 1,
      ClientVoting = 2,
      ConnectionFailed = 3,
      Unknown = 4
   }

   public enum PrinterColorState
   {
      /// <summary>
      /// NotSet is -1, so zero means Unavailable rather than unset, and an uninitialized field of
      /// this type defaults to Unavailable; PrinterDuplexState works the same way.
      /// </summary>
      [LocalizedDisplayName("VALUE_PrinterColor_NotSet")]
      NotSet = -1,
      [LocalizedDisplayName("VALUE_PrinterColor_NotAvailable")]
      Unavailable = 0,
      [LocalizedDisplayName("VALUE_PrinterColor_Available")]
      Available = 1
   }

   public enum PrinterDuplexState
   {
      [LocalizedDisplayName("VALUE_PrinterDuplex_NotSet")]
      NotSet = -1,
      [LocalizedDisplayName("VALUE_PrinterDuplex_NotAvailable")]
      Unavailable = 0,
      [LocalizedDisplayName("VALUE_PrinterDuplex_Available")]
      Available = 1
   }

   public enum ServerAddressGroupMode
   {
      [LocalizedDisplayName("VALUE_GroupMode_Priority")]
      Priority = 0,
      [LocalizedDisplayName("VALUE_GroupMode_Random")]
      Random = 1
   }

   public enum ServerStatus
   {
      [LocalizedDisplayName("VALUE_Status_Ok")]
      Ok = 0,
      [LocalizedDisplayName("VALUE_Status_Suspicious")]
      Suspicious = 1,
      [LocalizedDisplayName("VALUE_Status_Failed")]
      Failed = 2,
      [LocalizedDisplayName("VALUE_Status_Maintenance")]
      Maintenance = 3,
      [LocalizedDisplayName("VALUE_Status_Unknown")]
      Unknown = 4,
      [LocalizedDisplayName("MAPPINGGRIDVIEW_WaitingForData")]
      Pending = 255
   }

   public enum TargetStringSpecialType
   {
      Default = 0,
      [LocalizedDisplayName("VALUE_DpmTarget_DoNotCreate")]
      [DefaultValue("!!break!!")]
      DoNotCreate = 1,
      [LocalizedDisplayName("VALUE_DpmTarget_SelectPrinter")]
      SelectPrinter = 2
   }
}
