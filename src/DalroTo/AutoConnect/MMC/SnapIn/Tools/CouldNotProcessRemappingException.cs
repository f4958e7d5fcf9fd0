/*
 * Exception types for printer remapping: a failure carrying the server address, remote peer and
 * numeric error code; a subtype for a server list that could not be retrieved; and a plain
 * user-abort signal. None passes a message to Exception, so Message holds the default text.
 */
using System;
using DalroTo.AutoConnect.MMC.Data;

namespace DalroTo.AutoConnect.MMC.SnapIn.Tools
{
    public class CouldNotProcessRemappingException : Exception
    {
        public int ErrorCode { get; private set; }
        public ServerAddress ServerAddress { get; private set; }
        public string RemotePeer { get; private set; }

        public CouldNotProcessRemappingException(ServerAddress serverAddress, string remotePeer, int nErrCode)
        {
            ErrorCode = nErrCode;
            ServerAddress = serverAddress;
            RemotePeer = remotePeer;
        }
    }
    public class CouldNotRetrieveServerListException : CouldNotProcessRemappingException
    {
        public CouldNotRetrieveServerListException(ServerAddress serverAddress, string remotePeer, int nErrCode) : base(serverAddress, remotePeer, nErrCode)
        {
        }
    }
    public class UserAbortException : Exception
    {
        public UserAbortException()
        {
        }
    }
}
