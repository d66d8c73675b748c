using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Xunit;

namespace Intel.DAL.Builders.Tests
{
    /// <summary>
    /// The tests of the builder's jobs.
    /// </summary>
    public class BuilderStateTests
    {
        [Fact]
        public void ExceptionsAreCaughtAsTheBaseAndSurviveSerialization()
        {
            var types = typeof(IBuilderState).Assembly.GetTypes().Where(typeof(BuilderStateBaseException).IsAssignableFrom).ToList();
            Assert.Equal(11, types.Count);
            foreach (Type type in types)
            {
                var ex = (Exception)Activator.CreateInstance(type, "message", new InvalidOperationException("inner"));
                Assert.ThrowsAny<BuilderStateBaseException>(new Action(() => throw ex));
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
            var strNames = typeof(IBuilderState).GetMethods().Where(mi => mi.GetCustomAttribute<SchemaGenerationFlagsAttribute>() is { GenerateSchema: true, ReturnsResult: false }).Select(mi => mi.Name);
            Assert.Equal(new[] { "AssertCacheInitialized", "AssertCacheWritten", "Cache", "CacheClear", "FlushWrite", "Write", "Write", "Write", "Write" }, strNames.OrderBy(s => s, StringComparer.Ordinal));
        }
    }
}
