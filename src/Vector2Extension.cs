/*
 * Rotates a Vector2 about the z axis by the given degrees; RopeHook uses it.
 */
using UnityEngine;

public static class Vector2Extension
{
    public static Vector2 Rotate(this Vector2 v, float degrees) {
        return Quaternion.Euler(0, 0, degrees) * v;
    }
}
