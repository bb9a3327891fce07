/*
 * Exception type that signals an invalid parameter type and offers the usual four constructors.
 */
using System;
using System.Runtime.Serialization;

namespace ExternalAccountancy.Dao.Common;

public class InvalidParameterTypeException : Exception
{
    public InvalidParameterTypeException()
    {
    }
    
    public InvalidParameterTypeException(string message) : base(message)
    {
    }
    
    public InvalidParameterTypeException(string message, Exception innerException) : base(message, innerException)
    {
    }
    
    /// <summary>
    /// Serialization constructor that restores the base exception state.
    /// </summary>
    protected InvalidParameterTypeException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
}
