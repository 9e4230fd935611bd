/*
 * Holds a monitor's horizontal and vertical DPI as an immutable value that compares by both axes,
 * so two readings can be checked for a change with == or Equals.
 */
namespace ZentaNor.Client.Presentation.Tools.DpiScaling
{
    /// <summary>
    /// The horizontal and vertical dots per inch of a monitor (96 by default).
    /// </summary>
    public struct DpiInfo
    {
        public static readonly DpiInfo Default = new DpiInfo(96, 96);

        public DpiInfo(uint x, uint y)
        {
            X = x;
            Y = y;
        }

        public uint X { get; }

        public uint Y { get; }

        public static bool operator ==(DpiInfo left, DpiInfo right) => left.X == right.X && left.Y == right.Y;

        public static bool operator !=(DpiInfo left, DpiInfo right) => !(left == right);

        public override bool Equals(object obj) => obj is DpiInfo other && this == other;

        /// <summary>
        /// X is multiplied by 397 before the xor with Y; for example, 96 × 397 = 38112, and xor 96
        /// gives 38016.
        /// </summary>
        public override int GetHashCode() => (int)(X * 397 ^ Y);
    }
}
