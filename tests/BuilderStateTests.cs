/*
 * Checks BuilderState against a two-core tree; xUnit makes a new class instance per test, so each
 * test gets a fresh tree and builder. Each core holds a visible 5-bit eax and a hidden 8-bit flags
 * that is one greater than eax. Tests run builder jobs, then compare m_bs.Results, which Results()
 * renders as names or values joined by spaces.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;
using Intel.DAL.Services.TargetState;
using Xunit;

namespace Intel.DAL.Builders.Tests
{
    /// <summary>The tests of the builder's jobs.</summary>
    public class BuilderStateTests
    {
        private readonly TargetStateNode m_navRoot = new TargetStateNode("root", Core("core0", 1), Core("core1", 3));
        private readonly BuilderState m_bs;

        public BuilderStateTests() { m_bs = new BuilderState(m_navRoot); }

        private static TargetStateNode Core(string strName, ulong ulValue) => new TargetStateNode(strName, new TargetStateNode("eax", new BitData(5, ulValue)), new TargetStateNode("flags", new BitData(8, ulValue + 1)) { IsVisible = false });

        private ITargetStateNav Core(int nIndex) => (ITargetStateNav)m_navRoot.Children.ElementAt(nIndex);

        /// <summary>
        /// Results that are nodes become their Name and the others their ToString; a 5-bit value
        /// prints (5+3)/4 = 2 hex digits, so 1 reads 0x01.
        /// </summary>
        private string Results() => string.Join(" ", m_bs.Results.Select(o => (o as IStateNav)?.Name ?? o));

        [Fact]
        public void ReadTakesTheTargetsValueOnceThenTheCachedOne()
        {
            m_bs.Read("core0.eax");
            ((ITargetStateNav)Core(0).Children.First()).Write(new BitData(5, 9));
            m_bs.Read("*.eax", "core0.eax");
            m_bs.Read(Core(1), "eax");
            Assert.Equal("0x01 0x01 0x03 0x01 0x03", Results());
        }

        [Fact]
        public void WriteReachesTheTargetOnlyOnFlush()
        {
            m_bs.Write("core0.eax", new BitData(5, 7));
            m_bs.Write(Core(1), "eax", new BitData(5, 8));
            // Querying before the flush still gives 0x01 0x03, so Write changes only the cache;
            // after FlushWrite the query gives 0x07 0x08.
            m_bs.QueryTargetState("*.eax");
            m_bs.FlushWrite("*.eax");
            m_bs.QueryTargetState("*.eax");
            var navOther = new TargetStateNode("other", new TargetStateNode("flags", new BitData(8, 9)), new TargetStateNode("eax", new BitData(5, 5)));
            // navOther lists flags before eax, yet both cores' eax later read 0x05, so the copy
            // follows child names rather than their order.
            m_bs.Write("core0", navOther);
            m_bs.Write(Core(1), "", navOther);
            m_bs.Read("*.eax");
            Assert.Equal("0x01 0x03 0x07 0x08 0x05 0x05", Results());
        }

        [Fact]
        public void CacheFillsClearsAndMarksWhatIsWritten()
        {
            m_bs.Cache("core0.eax");
            m_bs.AssertCacheInitialized("core0.eax");
            // Cache fills without adding results, and nothing is written yet, so the written check
            // fails with a message naming eax.
            Assert.Contains("eax", Assert.Throws<StateOperationException>(() => m_bs.AssertCacheWritten("core0.eax")).Message);
            m_bs.Write("core0.eax", new BitData(5, 7));
            m_bs.AssertCacheWritten("core0.eax");
            m_bs.FlushWrite("core0.eax");
            Assert.Throws<StateOperationException>(() => m_bs.AssertCacheWritten("core0.eax"));
            m_bs.CacheClear("core0.eax");
            Assert.Throws<StateOperationException>(() => m_bs.AssertCacheInitialized("core0.eax"));
            Assert.Empty(m_bs.Results);
        }

        [Fact]
        public void ContextTypesChooseTheChildrenThatAreSeen()
        {
            void Next() => m_bs.GetNextGenUniqueNavs(Core(0), "");
            // Each push keeps the earlier context: adding Hidden gives eax flags, setting Hidden
            // alone gives flags, removing both gives nothing, and three pops restore the default,
            // which gives eax.
            m_bs.PushAndAddContextType(EContextType.Hidden);
            Next();
            m_bs.PushAndSetContextType(EContextType.Hidden);
            Next();
            m_bs.PushContextType();
            m_bs.RemoveContextType(EContextType.Visible | EContextType.Hidden);
            Next();
            m_bs.PopContextType();
            m_bs.PopContextType();
            m_bs.PopContextType();
            Next();
            Assert.Throws<StateOperationException>(m_bs.PopContextType);
            Assert.Equal("eax flags flags eax", Results());
        }

        [Fact]
        public void NextGenerationGivesEachNavAndVisibleNameOnce()
        {
            var navShared = new TargetStateNode("ecx", new BitData(5, 1));
            // ecx is reached through both a and b but is added once, because it is the same node.
            m_bs.GetNextGenUniqueNavs(new TargetStateNode("top", new TargetStateNode("a", navShared), new TargetStateNode("b", navShared)), "*");
            m_bs.GetNextGenUniqueNavs("*");
            m_bs.AddContextType(EContextType.Hidden);
            // With Hidden added, flags still stays out and the two eax nodes share one name, so
            // this adds a single eax.
            m_bs.GetNextGenUniqueVisibleNames("*");
            m_bs.GetNextGenUniqueVisibleNames(m_navRoot, "");
            Assert.Equal("ecx eax eax eax core0 core1", Results());
        }

        [Fact]
        public void QueryReadsTheTargetAndLeavesTheCacheEmpty()
        {
            m_bs.QueryTargetState("core0.eax");
            m_bs.QueryTargetState(Core(1), "eax");
            Assert.Throws<StateOperationException>(() => m_bs.AssertCacheInitialized("*.eax"));
            Assert.Equal("0x01 0x03", Results());
        }

        [Fact]
        public void DecoratedTreeIndentsTheSubtreeInContextAndShowsValues()
        {
            m_bs.GetDecoratedTree("core0");
            m_bs.SetDecorationType(EDecorationType.Value);
            m_bs.Write("core0.eax", new BitData(5, 7));
            m_bs.GetDecoratedTree(m_navRoot, "");
            // The first tree is undecorated, leaves out the hidden flags and indents two spaces
            // per level; the space before root is the Join separator, and core0.eax shows the
            // cached 0x07 before any flush.
            Assert.Equal("core0\n  eax\n root\n  core0\n    eax = 0x07\n  core1\n    eax = 0x03\n", Results());
        }

        [Fact]
        public void NullsAndNamesThatMatchNothingThrow()
        {
            Assert.Throws<StateSetupException>(() => new BuilderState(null));
            Assert.Contains("ecx", Assert.Throws<StateNavigationException>(() => m_bs.Read("*.ecx")).Message);
            // core0 is a group with no value of its own, so reading it fails at the read rather
            // than at navigation.
            Assert.Throws<StateReadFailedException>(() => m_bs.Read("core0"));
            Assert.Throws<StateArgumentNullException>(() => m_bs.Read((string[])null));
            Assert.Throws<StateArgumentNullException>(() => m_bs.QueryTargetState(null, ""));
            Assert.Throws<StateArgumentNullException>(() => m_bs.Write("core0.eax", (BitData)null));
        }

        [Fact]
        public void WritesThatDoNotFitThrow()
        {
            Assert.Throws<XStateInvalidInputException>(() => m_bs.Write("core0", (IStateNav)null));
            // The node's children eax and ecx don't match core0's eax and flags, so the shape
            // check rejects it.
            Assert.Throws<XStateInvalidCongruenceException>(() => m_bs.Write("core0", new TargetStateNode("other", new TargetStateNode("eax"), new TargetStateNode("ecx"))));
            m_bs.Write("core0.eax", new BitData(32, 1));
            // The 32-bit value is accepted into the cache, but TargetStateNode.Write refuses any
            // bit count other than 5, and the flush wraps that InvalidOperationException.
            Assert.IsType<InvalidOperationException>(Assert.Throws<StateWriteFailedException>(() => m_bs.FlushWrite("core0.eax")).InnerException);
        }

        [Fact]
        public void ExceptionsAreCaughtAsTheBaseAndSurviveSerialization()
        {
            // IsAssignableFrom includes the base type itself, so the expected 11 counts it along
            // with its subclasses.
            var types = typeof(IBuilderState).Assembly.GetTypes().Where(typeof(BuilderStateBaseException).IsAssignableFrom).ToList();
            Assert.Equal(11, types.Count);
            foreach (Type type in types)
            {
                var ex = (Exception)Activator.CreateInstance(type, "message", new InvalidOperationException("inner"));
                var serializer = new DataContractSerializer(type, new[] { typeof(InvalidOperationException) });
                var stream = new MemoryStream();
                serializer.WriteObject(stream, ex);
                stream.Position = 0;
                var exCopy = (Exception)serializer.ReadObject(stream);
                Assert.Equal((type, "message", "inner"), (exCopy.GetType(), exCopy.Message, exCopy.InnerException.Message));
            }
        }

        [Fact]
        public void OnlyTheWriteAndCacheMembersCarryTheSchemaMark()
        {
            // GetMethods on an interface returns only its own members, so the nine counted are
            // those declared on IBuilderState with GenerateSchema set and ReturnsResult cleared.
            Assert.Equal(9, typeof(IBuilderState).GetMethods().Count(mi => mi.GetCustomAttribute<SchemaGenerationFlagsAttribute>() is { GenerateSchema: true, ReturnsResult: false }));
        }
    }
}
