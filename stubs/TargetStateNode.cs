// A stand-in for the target device, not the device itself: it holds the target's register state in memory.
using System;
using System.Collections.Generic;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Common.IState;

namespace Intel.DAL.Services.TargetState
{
    /// <summary>A group or a register of the stand-in target.</summary>
    public class TargetStateNode : ITargetStateNav
    {
        public TargetStateNode(string strName, params TargetStateNode[] children) { Name = strName; Children = children; }
        public TargetStateNode(string strName, BitData bdValue) : this(strName) { Value = bdValue; }
        public string Name { get; }
        public bool IsVisible { get; set; } = true;
        public IEnumerable<IStateNav> Children { get; }
        public BitData Value { get; private set; }
        public void Write(BitData bdValue)
        {
            if (Value == null || bdValue.BitCount != Value.BitCount) throw new InvalidOperationException("The target refuses the value for " + Name + ".");
            Value = bdValue;
        }
    }
}
