/*
 * Maps sides and gravity directions to row and column steps on the board grid. The Gravity
 * overloads go through ToSide, so a gravity steps toward the side its pieces leave by: Down gives
 * row -1 and column 0, Up gives row +1. OppositeSide pairs each of the eight sides with its
 * mirror.
 */
namespace EvtaTix.Match.Core
{
    /// <summary>
    /// Cell offsets of sides and gravities. Row 0 is the bottom row, so Top is row + 1 and
    /// Right is column + 1.
    /// </summary>
    public static class GravityUtils
    {
        /// <summary>
        /// Top sides step +1 row and bottom sides -1; Left, Right and any other side, Null
        /// included, give 0.
        /// </summary>
        public static int OffsetRow(Side side)
        {
            switch (side)
            {
                case Side.Top:
                case Side.TopRight:
                case Side.TopLeft:
                    return 1;
                case Side.Bottom:
                case Side.BottomRight:
                case Side.BottomLeft:
                    return -1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Right sides step +1 column and left sides -1, so TopLeft gives row +1 and column -1.
        /// </summary>
        public static int OffsetCol(Side side)
        {
            switch (side)
            {
                case Side.Right:
                case Side.TopRight:
                case Side.BottomRight:
                    return 1;
                case Side.Left:
                case Side.TopLeft:
                case Side.BottomLeft:
                    return -1;
                default:
                    return 0;
            }
        }

        public static int OffsetRow(Gravity gravity)
        {
            return OffsetRow(ToSide(gravity));
        }

        public static int OffsetCol(Gravity gravity)
        {
            return OffsetCol(ToSide(gravity));
        }

        /// <summary>
        /// The side a slot's pieces leave it by.
        /// </summary>
        public static Side ToSide(Gravity gravity)
        {
            switch (gravity)
            {
                case Gravity.Up:
                    return Side.Top;
                case Gravity.Left:
                    return Side.Left;
                case Gravity.Right:
                    return Side.Right;
                // Down and any value outside the other three map to Bottom.
                default:
                    return Side.Bottom;
            }
        }

        public static Side OppositeSide(Side side)
        {
            switch (side)
            {
                case Side.Top:
                    return Side.Bottom;
                case Side.Bottom:
                    return Side.Top;
                case Side.Right:
                    return Side.Left;
                case Side.Left:
                    return Side.Right;
                case Side.TopRight:
                    return Side.BottomLeft;
                case Side.TopLeft:
                    return Side.BottomRight;
                case Side.BottomRight:
                    return Side.TopLeft;
                case Side.BottomLeft:
                    return Side.TopRight;
                // Null and any value not listed map to Null.
                default:
                    return Side.Null;
            }
        }
    }
}
