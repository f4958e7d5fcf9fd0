/*
 * Defines combinable Win32 file attribute and flag bits.
 */
namespace NLog.Targets
{
    using System;

    [Flags]
    public enum Win32FileAttributes
    {
        ReadOnly = 0x1,
        Hidden = 0x2,
        System = 0x4,
        Archive = 0x20,
        Device = 0x40,
        Normal = 0x80,
        Temporary = 0x100,
        SparseFile = 0x200,
        ReparsePoint = 0x400,
        Compressed = 0x800,
        NotContentIndexed = 0x2000,
        Encrypted = 0x4000,
        /// <summary>
        /// 0x80000000 exceeds int.MaxValue, so the unchecked cast stores it as the negative sign
        /// bit.
        /// </summary>
        WriteThrough = unchecked((int)0x80000000),
        NoBuffering = 0x20000000,
        DeleteOnClose = 0x4000000,
        PosixSemantics = 0x1000000
    }
}
