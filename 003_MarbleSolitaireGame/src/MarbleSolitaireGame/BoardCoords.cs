using System;

namespace MarbleSolitaireGame
{
    /// <summary>
    /// A slot's column (x) and row (y) on the board grid, row 0 at the top. Compared by value, so
    /// a coordinate built again finds the same slot in a dictionary.
    /// </summary>
    public struct BoardCoords : IEquatable<BoardCoords>
    {
        public int X;
        public int Y;

        public BoardCoords(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static BoardCoords operator -(BoardCoords a, BoardCoords b)
        {
            return new BoardCoords(a.X - b.X, a.Y - b.Y);
        }

        public bool Equals(BoardCoords other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            return obj is BoardCoords other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            return $"({X}, {Y})";
        }
    }
}
