namespace Intel.DAL.Common.BinaryUtilities
{
    /// <summary>A value of a fixed number of bits.</summary>
    public class BitData
    {
        public BitData(int nBitCount, ulong ulValue) { BitCount = nBitCount; Value = ulValue; }
        public int BitCount { get; }
        public ulong Value { get; }
        public override string ToString() => "0x" + Value.ToString("X" + (BitCount + 3) / 4);
    }
}
