/*
 * Exception that stores a caller-supplied localized message in LocalizedMessage, while the base
 * Exception message stays at its default.
 */
using System;

public class DataEntityConstraintException : Exception
{
    #region properties

    public string LocalizedMessage { get; private set; }

    #endregion

    #region constructors
    public DataEntityConstraintException(string localizedMsg)
    {
        LocalizedMessage = localizedMsg;
    }

    #endregion
}
