/*
 * Exception carrying no message or data of its own, only its type and base defaults.
 */
using System;

public class InprogressException : Exception
{
    public InprogressException()
    {
    }
}
