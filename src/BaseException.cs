using System;
using System.Runtime.Serialization;

namespace Intel.DAL.Common.BaseException
{
    /// <summary>This exception class is the base class for the library's exceptions.</summary>
    [Serializable] public class ItpIIBaseException : Exception
    {
        public ItpIIBaseException(string strMsg) : base(strMsg) { }
        public ItpIIBaseException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public ItpIIBaseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
