using System;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Common.BaseException;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;
using Intel.DAL.Services.TargetState;


namespace Intel.DAL.Builders
{

    /// <summary>
    /// This exception class is the base class for builder exceptions.
    /// </summary>
    [Serializable] public class BuilderStateBaseException : ItpIIBaseException
    {
        /// <summary>
        /// This is the common root of every exception in this file, so catching it covers all of
        /// them, including ShadowRegisterException through StateWriteFailedException.
        /// </summary>
        public BuilderStateBaseException(string strMsg) : base(strMsg) { }
        public BuilderStateBaseException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        /// <summary>
        /// The runtime calls this constructor to rebuild the exception when it is deserialized, for
        /// example when it crosses an AppDomain or remoting boundary. Without it, deserialization
        /// throws SerializationException.
        /// </summary>
        public BuilderStateBaseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This exception class is used for a null argument exception.
    /// </summary>
    [Serializable] public class StateArgumentNullException : BuilderStateBaseException
    {
        public StateArgumentNullException(string strMsg) : base(strMsg) { }
        public StateArgumentNullException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public StateArgumentNullException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This exception is used for methods which recursively navigate through state.
    /// </summary>
    [Serializable] public class StateNavigationException : BuilderStateBaseException
    {
        public StateNavigationException(string strMsg) : base(strMsg) { }
        public StateNavigationException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public StateNavigationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This exception is used whenever the state builder encountered an error during the transing phase when writing from the cache to the BAS targets.
    /// </summary>
    [Serializable] public class StateWriteFailedException : BuilderStateBaseException
    {
        public StateWriteFailedException(string strMsg) : base(strMsg) { }
        public StateWriteFailedException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public StateWriteFailedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This exception is used whenever the state builder encountered an error during the transing phase when reading from the BAS targets to the cache.
    /// </summary>
    [Serializable] public class StateReadFailedException : BuilderStateBaseException
    {
        public StateReadFailedException(string strMsg) : base(strMsg) { }
        public StateReadFailedException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public StateReadFailedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This exception is used for indicating setup problems.
    /// </summary>
    [Serializable] public class StateSetupException : BuilderStateBaseException
    {
        public StateSetupException(string strMsg) : base(strMsg) { }
        public StateSetupException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public StateSetupException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This exception is used for general operation errors.
    /// </summary>
    [Serializable] public class StateOperationException : BuilderStateBaseException
    {
        public StateOperationException(string strMsg) : base(strMsg) { }
        public StateOperationException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public StateOperationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This exception is used for general operation errors.
    /// </summary>
    [Serializable] public class XStateOperationException : BuilderStateBaseException
    {
        public XStateOperationException(string strMsg) : base(strMsg) { }
        public XStateOperationException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public XStateOperationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Both X-prefixed exceptions derive directly from BuilderStateBaseException, not from
    /// XStateOperationException, so a handler that catches XStateOperationException will not
    /// receive them.
    /// </summary>
    [Serializable] public class XStateInvalidCongruenceException : BuilderStateBaseException
    {
        public XStateInvalidCongruenceException(string strMsg) : base(strMsg) { }
        public XStateInvalidCongruenceException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public XStateInvalidCongruenceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    [Serializable] public class XStateInvalidInputException : BuilderStateBaseException
    {
        public XStateInvalidInputException(string strMsg) : base(strMsg) { }
        public XStateInvalidInputException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public XStateInvalidInputException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This exception is used for shadow register errors.
    /// </summary>
    [Serializable] public class ShadowRegisterException : StateWriteFailedException
    {
        /// <summary>
        /// Because this derives from StateWriteFailedException, any handler for write failures also
        /// receives shadow register errors. A catch block for this type must come before one for
        /// StateWriteFailedException, or the compiler rejects it as unreachable.
        /// </summary>
        public ShadowRegisterException(string strMsg) : base(strMsg) { }
        public ShadowRegisterException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        /// <summary>
        /// Every serializable subclass needs its own serialization constructor. Constructors are
        /// not inherited, so without this one, deserializing this type fails even though the base
        /// class has one.
        /// </summary>
        public ShadowRegisterException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This is the interface that client code sees.
    /// </summary>
    public interface IBuilderState 
    {
        void Read(string strSNL);
        /// <summary>
        /// Calling Read with no arguments binds here with an empty array. A call with exactly one
        /// string binds to Read(string) instead, because C# prefers the non-expanded form over the
        /// params form. A bare null literal matches both string and string[] and is rejected as
        /// ambiguous.
        /// </summary>
        void Read(params string[] strSNLs);
        void Read(ITargetStateNav navTargetState, string strSNL);
        void SetDecorationType(EDecorationType eDecorationType);
        void SetContextType(EContextType eContextType);
        void AddContextType(EContextType eContextType);
        void RemoveContextType(EContextType eContextType);
        void PushContextType();
        /// <summary>
        /// The push variants are paired with PopContextType. Each push is expected to be matched by
        /// one pop, so callers should pop on every exit path, including when an exception is
        /// thrown.
        /// </summary>
        void PushAndSetContextType(EContextType eContextType);
        void PushAndAddContextType(EContextType eContextType);
        void PopContextType();
        void GetNextGenUniqueNavs(string strSNL);
        void GetNextGenUniqueNavs(IStateNav navStarting, string strSNL);
        void GetNextGenUniqueVisibleNames(string strSNL);
        void GetNextGenUniqueVisibleNames(IStateNav navStarting, string strSNL);
        void QueryTargetState(string strSNL);
        void QueryTargetState(IStateNav navStarting, string strSNL);
        void GetDecoratedTree(string strSNL);
        void GetDecoratedTree(IStateNav navStarting, string strSNL);
  /// <summary>
  /// Only the write, cache and cache-assertion members carry this attribute; the read, query and
  /// context members do not.
  /// </summary>
  [SchemaGenerationFlags(true, false)]
        void Write(string strSNL, BitData bdValue);
  [SchemaGenerationFlags(true, false)]
        void Write(ITargetStateNav navTargetState, string strSNL, BitData bdValue);
  [SchemaGenerationFlags(true, false)]
        void Write(string strSNL, IStateNav isnValue);
  [SchemaGenerationFlags(true, false)]
        void Write(ITargetStateNav navTargetState, string strSNL, IStateNav isnValue);
  [SchemaGenerationFlags(true, false)]
        void Cache(string strSNL);
  [SchemaGenerationFlags(true, false)]
        void AssertCacheInitialized(string strSNL);
  [SchemaGenerationFlags(true, false)]
        void AssertCacheWritten(string strSNL);
  [SchemaGenerationFlags(true, false)]
        void FlushWrite(string strSNL);
  [SchemaGenerationFlags(true, false)]
        void CacheClear(string strSNL);
    }
}
