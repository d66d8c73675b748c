/*
 * Resolves dotted paths over a tree of state navs, fills a result list, and keeps a read/write
 * cache between client calls and the target. Every exception type here derives from
 * BuilderStateBaseException, so callers can catch the whole family at once. Each public
 * BuilderState call resolves its path through Find, which applies the current context-type flags
 * at every step. Reads pull from the target only once per nav, through the cache. Writes change
 * only the cache and mark the nav as written, and FlushWrite later pushes those marked values to
 * the targets. Context flags can be saved and restored with the push and pop methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
        /// Shared base for the builder's failures, passing its message and any inner exception
        /// straight on to ItpIIBaseException.
        /// </summary>
        public BuilderStateBaseException(string strMsg) : base(strMsg) { }
        public BuilderStateBaseException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        /// <summary>
        /// The serialization constructor lets these [Serializable] exceptions be rebuilt from
        /// SerializationInfo when deserialized, and each subclass repeats it.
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
    /// Thrown by Match when a target subtree and the source state to copy from do not have the same
    /// set of child names.
    /// </summary>
    [Serializable] public class XStateInvalidCongruenceException : BuilderStateBaseException
    {
        public XStateInvalidCongruenceException(string strMsg) : base(strMsg) { }
        public XStateInvalidCongruenceException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public XStateInvalidCongruenceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Thrown when the source state passed to the IStateNav overload of Write is null.
    /// </summary>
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
        public ShadowRegisterException(string strMsg) : base(strMsg) { }
        public ShadowRegisterException(string strMsg, Exception innerException) : base(strMsg, innerException) { }
        public ShadowRegisterException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// This is the interface that client code sees.
    /// </summary>
    public interface IBuilderState 
    {
        void Read(string strSNL);
        void Read(params string[] strSNLs);
        void Read(ITargetStateNav navTargetState, string strSNL);
        void SetDecorationType(EDecorationType eDecorationType);
        void SetContextType(EContextType eContextType);
        void AddContextType(EContextType eContextType);
        void RemoveContextType(EContextType eContextType);
        void PushContextType();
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

    /// <summary>The builder: it carries the calls of IBuilderState out on a target's state, through a cache.</summary>
    public class BuilderState : IBuilderState
    {
        /// <summary>
        /// Default starting point for every overload that takes no explicit nav, and set once by
        /// the constructor.
        /// </summary>
        private readonly ITargetStateNav m_navRoot;
        /// <summary>
        /// Holds a value per nav, filled either by a first read through Cached or by Store, and
        /// later read back by Read, Tree and FlushWrite.
        /// </summary>
        private readonly Dictionary<IStateNav, BitData> m_dictCache = new();
        /// <summary>
        /// Navs whose cached value came from a write and has not yet been flushed, so every member
        /// also has an entry in m_dictCache.
        /// </summary>
        private readonly HashSet<IStateNav> m_setWritten = new();
        /// <summary>
        /// Saved context flags for PushContextType, restored last-in first-out by PopContextType.
        /// </summary>
        private readonly Stack<EContextType> m_stackContextTypes = new();
        /// <summary>
        /// Flag set checked by InContext, and it starts with only Visible, so hidden children are
        /// skipped until a caller adds Hidden.
        /// </summary>
        private EContextType m_eContextType = EContextType.Visible;
        /// <summary>
        /// Only EDecorationType.Value changes what Tree prints.
        /// </summary>
        private EDecorationType m_eDecorationType;

        /// <summary>
        /// A null root is refused at once, because every overload without a start nav would
        /// otherwise fail later inside Find.
        /// </summary>
        public BuilderState(ITargetStateNav navRoot) { m_navRoot = navRoot ?? throw new StateSetupException("The root nav is null."); }

        /// <summary>
        /// Every query appends here and nothing in this class clears it, so the results of
        /// successive calls pile up in call order.
        /// </summary>
        public List<object> Results { get; } = new();

        public void Read(string strSNL) => Read(m_navRoot, strSNL);
        /// <summary>
        /// Each SNL is passed to Read(string) in order, so if a later path fails, the results of
        /// the earlier paths stay in Results.
        /// </summary>
        public void Read(params string[] strSNLs) => Array.ForEach(strSNLs ?? throw new StateArgumentNullException("The SNL array is null."), Read);
        /// <summary>
        /// Goes through Cached, so a nav already read or written returns its cached value instead
        /// of the target's current one.
        /// </summary>
        public void Read(ITargetStateNav navTargetState, string strSNL) => Results.AddRange(Find(navTargetState, strSNL).Select(Cached));
        public void SetDecorationType(EDecorationType eDecorationType) => m_eDecorationType = eDecorationType;
        public void SetContextType(EContextType eContextType) => m_eContextType = eContextType;
        /// <summary>
        /// These act as bit flags, so for example Visible added to a Visible-only set gives
        /// Visible|Hidden, and InContext then lets every child through.
        /// </summary>
        public void AddContextType(EContextType eContextType) => m_eContextType |= eContextType;
        public void RemoveContextType(EContextType eContextType) => m_eContextType &= ~eContextType;
        public void PushContextType() => m_stackContextTypes.Push(m_eContextType);
        public void PushAndSetContextType(EContextType eContextType) { PushContextType(); SetContextType(eContextType); }
        public void PushAndAddContextType(EContextType eContextType) { PushContextType(); AddContextType(eContextType); }
        /// <summary>
        /// An empty stack throws and leaves the current context flags unchanged.
        /// </summary>
        public void PopContextType() => m_eContextType = m_stackContextTypes.Count > 0 ? m_stackContextTypes.Pop() : throw new StateOperationException("No context type is pushed.");
        public void GetNextGenUniqueNavs(string strSNL) => GetNextGenUniqueNavs(m_navRoot, strSNL);
        /// <summary>
        /// Lists the in-context children of each matched nav, and Distinct drops a child reached
        /// through more than one match.
        /// </summary>
        public void GetNextGenUniqueNavs(IStateNav navStarting, string strSNL) => Results.AddRange(Find(navStarting, strSNL).SelectMany(InContext).Distinct());
        public void GetNextGenUniqueVisibleNames(string strSNL) => GetNextGenUniqueVisibleNames(m_navRoot, strSNL);
        /// <summary>
        /// The child step here uses all Children filtered by IsVisible, not InContext, so only
        /// visible names are returned even when Hidden is in the context, while the path itself is
        /// still resolved under the context flags.
        /// </summary>
        public void GetNextGenUniqueVisibleNames(IStateNav navStarting, string strSNL) => Results.AddRange(Find(navStarting, strSNL).SelectMany(nav => nav.Children).Where(nav => nav.IsVisible).Select(nav => nav.Name).Distinct());
        public void QueryTargetState(string strSNL) => QueryTargetState(m_navRoot, strSNL);
        /// <summary>
        /// Reads nav.Value straight from the target, bypassing the cache, so unflushed writes do
        /// not show here.
        /// </summary>
        public void QueryTargetState(IStateNav navStarting, string strSNL) => Results.AddRange(Find(navStarting, strSNL).Select(nav => nav.Value));
        public void GetDecoratedTree(string strSNL) => GetDecoratedTree(m_navRoot, strSNL);
        /// <summary>
        /// Each matched nav yields one string holding its whole subtree.
        /// </summary>
        public void GetDecoratedTree(IStateNav navStarting, string strSNL) => Results.AddRange(Find(navStarting, strSNL).Select(nav => Tree(nav, "")));
        public void Write(string strSNL, BitData bdValue) => Write(m_navRoot, strSNL, bdValue);
        public void Write(ITargetStateNav navTargetState, string strSNL, BitData bdValue)
        {
            if (bdValue == null) throw new StateArgumentNullException("The value to write is null.");
            // Find runs before any Store and throws if a step matches nothing, so a bad path
            // writes nothing, while a good one stores the same value into every matched nav.
            Find(navTargetState, strSNL).ForEach(nav => Store(nav, bdValue));
        }
        public void Write(string strSNL, IStateNav isnValue) => Write(m_navRoot, strSNL, isnValue);
        public void Write(ITargetStateNav navTargetState, string strSNL, IStateNav isnValue)
        {
            if (isnValue == null) throw new XStateInvalidInputException("The state to write from is null.");
            // ToList forces the whole Match walk before the first Store, so a congruence error
            // anywhere in any matched subtree leaves the cache untouched.
            foreach (var (nav, bdValue) in Find(navTargetState, strSNL).SelectMany(nav => Match(nav, isnValue)).ToList()) Store(nav, bdValue);
        }
        /// <summary>
        /// Forces a read of each matched nav into the cache, and a nav that is already cached is
        /// not read again.
        /// </summary>
        public void Cache(string strSNL) => Find(m_navRoot, strSNL).ForEach(nav => Cached(nav));
        public void AssertCacheInitialized(string strSNL) => AssertAll(strSNL, m_dictCache.ContainsKey, "cached");
        public void AssertCacheWritten(string strSNL) => AssertAll(strSNL, m_setWritten.Contains, "written");
        public void FlushWrite(string strSNL)
        {
            // Only navs that are both matched and marked written are sent, so matched navs that
            // were merely read are skipped.
            foreach (ITargetStateNav nav in Find(m_navRoot, strSNL).Where(m_setWritten.Contains))
            {
                // Values come from m_dictCache, which Store filled at the same moment it marked
                // the nav written.
                try { nav.Write(m_dictCache[nav]); }
                catch (Exception ex) { throw new StateWriteFailedException("The target refuses " + nav.Name + ".", ex); }
                // The mark is cleared only after a successful write, so when a write throws, that
                // nav and any later ones stay marked and a repeated FlushWrite retries them, while
                // earlier ones in the same call are already cleared.
                m_setWritten.Remove(nav);
            }
        }
        /// <summary>
        /// Drops both the cached value and the written mark, so unflushed writes to these navs are
        /// discarded and the next Read fetches from the target again.
        /// </summary>
        public void CacheClear(string strSNL) => Find(m_navRoot, strSNL).ForEach(nav => { m_dictCache.Remove(nav); m_setWritten.Remove(nav); });

        /// <summary>
        /// Walks one name segment per level. For "a.*.b" it takes the in-context children of the
        /// start named a, then all their in-context children, then those named b.
        /// </summary>
        private List<IStateNav> Find(IStateNav navStarting, string strSNL)
        {
            if (navStarting == null || strSNL == null) throw new StateArgumentNullException("The start nav or the SNL is null.");
            var navs = new List<IStateNav> { navStarting };
            // An empty SNL has no segments, so the start nav itself is the only match.
            foreach (string strName in strSNL == "" ? new string[0] : strSNL.Split('.'))
            {
                navs = navs.SelectMany(InContext).Where(nav => strName == "*" || nav.Name == strName).ToList();
                // Fails as soon as one segment empties the list, naming that segment, so callers
                // never get an empty list back.
                if (navs.Count == 0) throw new StateNavigationException("Nothing matches " + strName + ".");
            }
            return navs;
        }

        /// <summary>
        /// HasFlag checks the single flag a child needs, Visible or Hidden by its IsVisible,
        /// against the current set.
        /// </summary>
        private IEnumerable<IStateNav> InContext(IStateNav nav) => nav.Children.Where(navChild => m_eContextType.HasFlag(navChild.IsVisible ? EContextType.Visible : EContextType.Hidden));

        private BitData Cached(IStateNav nav)
        {
            // On a miss the target's value is fetched and stored, and a null value throws before
            // anything is cached, so a later read retries the target.
            if (!m_dictCache.TryGetValue(nav, out BitData bdValue)) m_dictCache[nav] = bdValue = nav.Value ?? throw new StateReadFailedException("The target gives no value for " + nav.Name + ".");
            return bdValue;
        }

        private void AssertAll(string strSNL, Func<IStateNav, bool> fnHolds, string strWhat)
        {
            // Reports only the first matched nav that fails the check, in Find's order, and a path
            // matching nothing throws StateNavigationException from Find instead.
            IStateNav nav = Find(m_navRoot, strSNL).FirstOrDefault(navMatched => !fnHolds(navMatched));
            if (nav != null) throw new StateOperationException(nav.Name + " is not " + strWhat + ".");
        }

        /// <summary>
        /// The cache entry is set before the nav is marked, which keeps every written nav backed by
        /// a value for FlushWrite.
        /// </summary>
        private void Store(IStateNav nav, BitData bdValue) { m_dictCache[nav] = bdValue; m_setWritten.Add(nav); }

        private IEnumerable<(IStateNav, BitData)> Match(IStateNav nav, IStateNav isnValue)
        {
            // Names are compared after sorting, so order does not matter. For example, children
            // {x, y} match a source with {y, x}, but a source with only {x} throws.
            if (!nav.Children.Select(navChild => navChild.Name).OrderBy(s => s).SequenceEqual(isnValue.Children.Select(isn => isn.Name).OrderBy(s => s))) throw new XStateInvalidCongruenceException("The state does not match " + nav.Name + ".");
            // A leaf (no children at all) pairs the target nav with the source's own value, and
            // this ends the recursion.
            if (!nav.Children.Any()) return new[] { (nav, isnValue.Value) };
            // Each target child is paired with the first source child of the same name, and
            // recursion goes down both trees together.
            return nav.Children.SelectMany(navChild => Match(navChild, isnValue.Children.First(isn => isn.Name == navChild.Name)));
        }

        private string Tree(IStateNav nav, string strIndent)
        {
            string strLine = strIndent + nav.Name;
            // A value is added only for nodes with no children at all, preferring the cached value
            // over the target's, so unflushed writes show up in the tree.
            if (m_eDecorationType == EDecorationType.Value && !nav.Children.Any()) strLine += " = " + (m_dictCache.TryGetValue(nav, out BitData bdValue) ? bdValue : nav.Value);
            // Children are indented two more spaces per level and filtered by InContext. For
            // example, a with leaf b gives "a\n  b = value\n", and a node whose children are all
            // hidden prints neither children nor a value.
            return strLine + "\n" + string.Concat(InContext(nav).Select(navChild => Tree(navChild, strIndent + "  ")));
        }
    }
}
