using System;

namespace DalroTo.AutoConnect.MMC.Data.GroupEditorHints
{
    /// <summary>
    /// combains a localized server status string and its corresponding enum value
    /// </summary>
    class ServerStatusLabelPair
    {
        /// <summary>
        /// Label is shown to the user; Status is the enum value it stands for.
        /// </summary>
        public String Label { get; set; }
        public DalroTo.AutoConnect.MMC.Types.ServerStatus Status { get; set; }
    }
}
