/*
 * Declares the COM interop surface for the Windows Active Directory object picker: the picker and
 * data-object interfaces, the structs marshaled through them, and public flag enums for callers. A
 * caller initializes IDsObjectPicker, invokes the dialog for a window handle, and reads the
 * selections from the returned IDataObject through GetData with a FORMATETC and an STGMEDIUM.
 * IADsNameTranslate is a dispatch interface for converting directory names between formats.
 */
using System;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace DalroTo.MMC.CoreUI.ThirdParty.ActiveDirectoryObjectPicker
{
   internal enum DVASPECT
   {
      DVASPECT_CONTENT = 1,
      DVASPECT_THUMBNAIL = 2,
      DVASPECT_ICON = 4,
      DVASPECT_DOCPRINT = 8
   }

   /// <summary>
   /// CharSet.Auto has no effect on the LPWStr fields, which marshal as UTF-16 either way; as in
   /// the Windows structure, cbSize is expected to hold this struct's marshaled size.
   /// </summary>
   [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto),
   Serializable]
   internal struct DSOP_SCOPE_INIT_INFO
   {
      public uint cbSize;
      public uint flType;
      public uint flScope;
      public DSOP_FILTER_FLAGS FilterFlags;
      [ MarshalAs(UnmanagedType.LPWStr) ]
      public string pwzDcName;
      [ MarshalAs(UnmanagedType.LPWStr) ]
      public string pwzADsPath;
      public uint hr;
   }

   [ComImport,
   Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"),
   InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   internal interface IDsObjectPicker
   {
      [PreserveSig]
      int Initialize([In] ref DSOP_INIT_INFO pInitInfo);

      [PreserveSig]
      int InvokeDialog([In] IntPtr HWND, [Out] out IDataObject lpDataObject);
   }

   internal struct FORMATETC
   {
      public int cfFormat;
      public IntPtr ptd;
      public uint dwAspect;
      public int lindex;
      public uint tymed;
   }

   internal struct STGMEDIUM
   {
      public uint tymed;
      public IntPtr hGlobal;
      public IntPtr pUnkForRelease;
   }

   [ComImport,
      Guid("0000010e-0000-0000-C000-000000000046"),
      InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   internal interface IDataObject
   {
      [PreserveSig]
      int GetData(ref FORMATETC pFormatEtc, ref STGMEDIUM b);

      void GetDataHere(ref FORMATETC pFormatEtc, ref STGMEDIUM b);

      [PreserveSig]
      int QueryGetData([In] IntPtr a);

      [PreserveSig]
      int GetCanonicalFormatEtc([In] IntPtr a, IntPtr b);

      [PreserveSig]
      int SetData([In] IntPtr a, [In] IntPtr b, [In] int c);

      [PreserveSig]
      int EnumFormatEtc(uint a, IntPtr b);

      [PreserveSig]
      int DAdvise([In] IntPtr a, uint b, [In] IntPtr c, ref uint d);

      [PreserveSig]
      int DUnadvise(uint a);

      [PreserveSig]
      int EnumDAdvise(IntPtr a);
   }

   [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
   internal struct DS_SELECTION
   {
      [ MarshalAs(UnmanagedType.LPWStr) ]
      public string pwzName;
      [ MarshalAs(UnmanagedType.LPWStr) ]
      public string pwzADsPath;
      [ MarshalAs(UnmanagedType.LPWStr) ]
      public string pwzClass;
      [ MarshalAs(UnmanagedType.LPWStr) ]
      public string pwzUPN;
      /// <summary>
      /// Kept as a raw pointer, so the caller reads the fetched attribute values from it by hand.
      /// </summary>
      public IntPtr pvarFetchedAttributes;
      public uint flScopeType;
   }

   [Flags]
   public enum ADsPathsProviders
   {
      [ Obsolete("Use DownlevelBuiltinPath instead.") ]
      DownlevelBuildinPath = DownlevelBuiltinPath,
      Default = 0,
      WinNT = 2,
      LDAP = 4,
      GC = 8,
      SIDPath = 16,
      DownlevelBuiltinPath = 32
   }

   [Flags]
   public enum ObjectTypes
   {
      None = 0,
      Users = 1,
      Groups = 2,
      Computers = 4,
      Contacts = 8,
      BuiltInGroups = 16,
      WellKnownPrincipals = 32,
      /// <summary>
      /// All is 63, which is 1+2+4+8+16+32, the six flags above.
      /// </summary>
      All = 63
   }

   [Flags]
   public enum Locations
   {
      None = 0,
      LocalComputer = 1 << 0,
      JoinedDomain = 1 << 1,
      EnterpriseDomain = 1 << 2,
      GlobalCatalog = 1 << 3,
      ExternalDomain = 1 << 4,
      Workgroup = 1 << 5,
      UserEntered = 1 << 6,
      /// <summary>
      /// All is 127, which sets bits 0 through 6, the seven locations above.
      /// </summary>
      All = 127
   }

   [Guid("B1B272A3-3625-11D1-A3A4-00C04FB950DC"),
   InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
   internal interface IADsNameTranslate
   {
      [DispId(1)]
      int ChaseReferral { set; }
      [DispId(2)]
      void Init([In] int lnSetType, [In] string bstrADsPath);
      [DispId(3)]
      void InitEx([In] int lnSetType, 
                  [In] string bstrADsPath,
                  [In] string bstrUserID,
                  [In] string bstrDomain,
                  [In] string bstrPassword);
      [DispId(4)]
      void Set([In] int lnSetType, [In] string bstrADsPath);
      [DispId(5)]
      [ return:MarshalAs(UnmanagedType.BStr) ]
      string Get([In] int lnFormatType);
      [DispId(6)]
      void SetEx([In] int lnFormatType, [In] object pVar);
      [DispId(7)]
      [ return:MarshalAs(UnmanagedType.Struct) ]
      object GetEx([In] int lnFormatType);
   }
}
