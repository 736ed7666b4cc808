/*
 * A custom exception with the usual constructor set; the message and inner-exception overloads
 * pass their arguments to Exception.
 */
using System;
using System.Runtime.Serialization;

public class NoServerFoundException : Exception
{
    public NoServerFoundException()
    {
    }

    public NoServerFoundException(string message)
        : base(message)
    {
    }

    public NoServerFoundException(string message, Exception inner)
        : base(message, inner)
    {
    }

    protected NoServerFoundException(
        SerializationInfo info,
        StreamingContext context)
    {
    }
}
