// Stand-in for UnityEngine.Vector2Int and Vector3Int: integer vectors.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2Int : IEquatable<Vector2Int>
    {
        private int _x;
        private int _y;

        public Vector2Int(int x, int y) { _x = x; _y = y; }

        public int x { get { return _x; } set { _x = value; } }
        public int y { get { return _y; } set { _y = value; } }

        public static Vector2Int zero { get { return new Vector2Int(0, 0); } }
        public static Vector2Int one { get { return new Vector2Int(1, 1); } }

        public static Vector2Int operator +(Vector2Int a, Vector2Int b) { return new Vector2Int(a._x + b._x, a._y + b._y); }
        public static Vector2Int operator -(Vector2Int a, Vector2Int b) { return new Vector2Int(a._x - b._x, a._y - b._y); }
        public static bool operator ==(Vector2Int a, Vector2Int b) { return a._x == b._x && a._y == b._y; }
        public static bool operator !=(Vector2Int a, Vector2Int b) { return !(a == b); }
        public static implicit operator Vector2(Vector2Int v) { return new Vector2(v._x, v._y); }

        public bool Equals(Vector2Int other) { return this == other; }
        public override bool Equals(object other) { return other is Vector2Int v && this == v; }
        public override int GetHashCode() { return HashCode.Combine(_x, _y); }
        public override string ToString() { return "(" + _x + ", " + _y + ")"; }
    }

    [Serializable]
    public struct Vector3Int : IEquatable<Vector3Int>
    {
        private int _x;
        private int _y;
        private int _z;

        public Vector3Int(int x, int y, int z) { _x = x; _y = y; _z = z; }

        public int x { get { return _x; } set { _x = value; } }
        public int y { get { return _y; } set { _y = value; } }
        public int z { get { return _z; } set { _z = value; } }

        public static Vector3Int zero { get { return new Vector3Int(0, 0, 0); } }
        public static Vector3Int one { get { return new Vector3Int(1, 1, 1); } }

        public static Vector3Int operator +(Vector3Int a, Vector3Int b) { return new Vector3Int(a._x + b._x, a._y + b._y, a._z + b._z); }
        public static Vector3Int operator -(Vector3Int a, Vector3Int b) { return new Vector3Int(a._x - b._x, a._y - b._y, a._z - b._z); }
        public static bool operator ==(Vector3Int a, Vector3Int b) { return a._x == b._x && a._y == b._y && a._z == b._z; }
        public static bool operator !=(Vector3Int a, Vector3Int b) { return !(a == b); }
        public static implicit operator Vector3(Vector3Int v) { return new Vector3(v._x, v._y, v._z); }

        public bool Equals(Vector3Int other) { return this == other; }
        public override bool Equals(object other) { return other is Vector3Int v && this == v; }
        public override int GetHashCode() { return HashCode.Combine(_x, _y, _z); }
        public override string ToString() { return "(" + _x + ", " + _y + ", " + _z + ")"; }
    }
}
