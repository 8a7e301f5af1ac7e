/*
 * Integer grid coordinate that Unity can serialize, with unit-direction constants where Up is +y
 * and Down is -y. Equality compares coordinates, and both operators use it.
 */
using System;

[Serializable]
public struct IVector2
{
    public int x;
    public int y;

    public IVector2(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public static IVector2 Zero
    {
        get { return new IVector2(0, 0); }
    }

    public static IVector2 One
    {
        get { return new IVector2(1, 1); }
    }

    public static IVector2 Left
    {
        get { return new IVector2(-1, 0); }
    }

    public static IVector2 Right
    {
        get { return new IVector2(1, 0); }
    }

    public static IVector2 Up
    {
        get { return new IVector2(0, 1); }
    }

    public static IVector2 Down
    {
        get { return new IVector2(0, -1); }
    }

    /// <summary>
    /// Any boxed value that is not an IVector2, null included, compares unequal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (!(obj is IVector2))
        {
            return false;
        }

        return Equals((IVector2)obj);
    }

    /// <summary>
    /// Equal only when both x and y match.
    /// </summary>
    public bool Equals(IVector2 other)
    {
        if (x != other.x)
        {
            return false;
        }

        return y == other.y;
    }

    /// <summary>
    /// Tile lookups such as Find by position depend on this comparing values, not references.
    /// </summary>
    public static bool operator ==(IVector2 point1, IVector2 point2)
    {
        return point1.Equals(point2);
    }

    public static bool operator !=(IVector2 lhs, IVector2 rhs)
    {
        return !lhs.Equals(rhs);
    }

    public override string ToString()
    {
        // For example, (2, -1) formats as "[2, -1]".
        return string.Format("[{0}, {1}]", x, y);
    }
}
