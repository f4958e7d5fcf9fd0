/*
 * Enumerations that classify where settings live, which data class a retriever targets, and
 * whether settings or tables are accessed.
 */
using System;
using System.DirectoryServices;
using System.Management;
using Microsoft.Win32;
using DalroTo.MMC.AutoConnect.Data.Tools;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
   [Flags]
   public enum LocationType
   {
      /// <summary>
      /// Each member is its own bit, so values combine: Network | NotWriteable is 0x44.
      /// NotConfigured is 0x1, not zero.
      /// </summary>
      NotConfigured = 0x1,
      Local = 0x2,
      Network = 0x4,
      GPO = 0x8,
      WMI = 0x10,
      NotAccessible = 0x20,
      NotWriteable = 0x40
   }

   public enum ClassType
   {
      Default = 0,
      /// <summary>
      /// Implicit values follow Default = 0, so DataSource is 1 and WindowsRegistry is 7.
      /// </summary>
      DataSource,
      HighAvailability3Groups,
      DalroToServiceActiveConnections,
      DalroToPrinterInformation,
      DalroToServerGlobalExtension,
      Custom,
      WindowsRegistry
   }

   public enum AccessType
   {
      Settings,
      Tables
   }
}
