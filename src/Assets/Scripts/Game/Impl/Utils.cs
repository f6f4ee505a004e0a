/*
 * Static helpers for animation and movement: animator parameter names, angle wrapping, mapping of
 * angles or vectors onto four Directions, and a cell depth stagger.
 */
using UnityEngine;

public class Utils
{

    public static readonly float cosA = Mathf.Cos(angle * Mathf.Deg2Rad);
    public static readonly float sinA = Mathf.Sin(angle * Mathf.Deg2Rad);
    private const float angle = 70.0f;

    public static string directionAlias = "direction";
    public static string movingAlias = "moving";

    /// <summary>
    /// Maps 270 to -90 and 200 to -160; because % keeps the sign, negative inputs such as -200 pass
    /// through unchanged.
    /// </summary>
    public static float GetHomoAngle(float angle)
    {
        angle %= 360;
        if (angle > 180)
        {
            angle -= 360;
        }
        return angle;
    }

    public static float GetDepth(int x, int z)
    {
        return ((x + z) % 3) * 0.1f + 0.4f;
    }

    public static float VectorToAngle(Vector3 v, bool invertX = false)
    {
        // Angle of v on the XZ plane, with 0 for +z: (0,0,1) gives 0, and with x negated by
        // default (1,0,0) gives -90, which AngleToDirection reads as Left.
        return Mathf.Atan2(invertX? v.x : -v.x ,  v.z) * Mathf.Rad2Deg;
    }

    public static Direction AngleToDirection(float angle)
    {
        angle = GetHomoAngle(angle);
        if (angle < -135)
        {
            return Direction.Down;
        }
        else if (angle < -45)
        {
            return Direction.Left;
        }
        else if (angle < 45)
        {
            return Direction.Up;
        }
        else if (angle < 135)
        {
            return Direction.Right;
        }
        else
        {
            return Direction.Down;
        }
    }

    public static Direction VectorToDirection(Vector3 v)
    {
        return AngleToDirection(VectorToAngle(v));
    }
}
