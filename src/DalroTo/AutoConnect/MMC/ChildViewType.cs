namespace DalroTo.AutoConnect.MMC
{
    using System;

    /// <summary>
    /// Enum describing the requested data set that shall be set before
    /// changing to the desired child view type (that uses the described
    /// data binding set)
    /// </summary>
    [Flags]
    public enum ChildViewType
    {
        None = 0x0,
        DynamicPrinterMatrix = 0x2,
        MapAdditionalPrinters = 0x4,
        Groups = 0x8,
        HighAvailabilityMapping = 0x10,
        /// <summary>
        /// All = 0x1E = 0x2 | 0x4 | 0x8 | 0x10; bit 0x1 is unused, and All must be widened when a
        /// flag is added.
        /// </summary>
        All = 0x1E
    }
}
