using System;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
    /// <summary>
    /// The exception that is thrown if the printer database or any other storage cannot be loaded, created or if there
    /// is any other error while loading, saveing or editing it.
    /// </summary>
    public class DatabaseFileException : Exception
    {
        /// <summary>
        /// Constructor that creates a DatabaseFileException with an error code.
        /// </summary>
        public DatabaseFileException(int iError)
        {
            // ErrorCode is set only by this constructor. An exception that wraps another exception
            // keeps ErrorCode at 0.
            ErrorCode = iError;
        }

        /// <summary>
        /// Constructor that creates a DatabaseFileException wrapping the exception that caused it.
        /// </summary>
        public DatabaseFileException(Exception x) :
            base(string.Empty, x)
        {
        }

        public int ErrorCode { get; private set; }
    }
}
