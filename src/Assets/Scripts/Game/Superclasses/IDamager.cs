/*
 * Implementers report a Vector3 position through the single GetPosition method.
 */
using UnityEngine;

public interface IDamager
{
    Vector3 GetPosition();
}
