/*
 * Declares an interface under a fixed GUID for registering an extension by name, singleton flag,
 * GUID, priority and image, and for removing a machine node.
 */
using System;
using System.Runtime.InteropServices;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.DotPrint.INC
{
   [Guid("CC1D2F8D-5E32-4DEF-95D4-1B31F8E00357")]
   public interface ITPMMCRegisterNET
   {
      void RegisterExtension([In] string name, [In] int singleton, [In] string guid,
         [In] ulong dwPriority, byte[] image);
      void RemoveMachine([In] string bstrGUID, [In] ulong hNode);
   }
}
