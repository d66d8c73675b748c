using System.Collections.Generic;
using Intel.DAL.Common.BinaryUtilities;

namespace Intel.DAL.Common.IState
{
    /// <summary>One node of a state tree: a group, or a register with its value.</summary>
    public interface IStateNav
    {
        string Name { get; }
        bool IsVisible { get; }
        IEnumerable<IStateNav> Children { get; }
        BitData Value { get; }
    }
}
