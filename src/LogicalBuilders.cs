using System;

namespace Intel.DAL.Builders.Private.LogicalBuilders
{
    /// <summary>How GetDecoratedTree decorates the line of a register.</summary>
    public enum EDecorationType { None, Value }

    /// <summary>Which children are in context: the visible ones, the hidden ones, or both.</summary>
    [Flags] public enum EContextType { None = 0, Visible = 1, Hidden = 2 }

    /// <summary>Marks a builder member for schema generation.</summary>
    [AttributeUsage(AttributeTargets.Method)] public class SchemaGenerationFlagsAttribute : Attribute
    {
        public SchemaGenerationFlagsAttribute(bool bGenerateSchema, bool bReturnsResult) { GenerateSchema = bGenerateSchema; ReturnsResult = bReturnsResult; }
        public bool GenerateSchema { get; }
        public bool ReturnsResult { get; }
    }
}
