// Stand-in for the anti-cheat library's obscured types (CodeStage.AntiCheat.ObscuredTypes): each value
// is kept XOR-ed with a random key of its own, with implicit conversions both ways.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        private static readonly System.Random random = new System.Random();
        internal static int Next() => random.Next(1, int.MaxValue);
    }

    public struct ObscuredInt
    {
        private readonly int key, hidden;

        private ObscuredInt(int value)
        {
            key = ObscuredKey.Next();
            hidden = value ^ key;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.hidden ^ value.key;
        public override string ToString() => ((int)this).ToString();
    }

    public struct ObscuredFloat
    {
        private readonly int key, hidden;

        private ObscuredFloat(float value)
        {
            key = ObscuredKey.Next();
            hidden = System.BitConverter.SingleToInt32Bits(value) ^ key;
        }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => System.BitConverter.Int32BitsToSingle(value.hidden ^ value.key);
        public static ObscuredFloat operator ++(ObscuredFloat value) => (float)value + 1;
        public override string ToString() => ((float)this).ToString();
    }

    public struct ObscuredBool
    {
        private readonly byte key, hidden;

        private ObscuredBool(bool value)
        {
            key = (byte)ObscuredKey.Next();
            hidden = (byte)((value ? 1 : 0) ^ key);
        }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => (value.hidden ^ value.key) != 0;
        public override string ToString() => ((bool)this).ToString();
    }
}
