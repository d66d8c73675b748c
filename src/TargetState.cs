using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;

namespace Intel.DAL.Services.TargetState
{
    /// <summary>One node of a target's state, whose value can be written to the target.</summary>
    public interface ITargetStateNav : IStateNav
    {
        void Write(BitData bdValue);
    }
}
