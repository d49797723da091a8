/*
 * GameManager calls OnTap with a tap's world point before any other handling and ignores the bool
 * returned.
 */
using UnityEngine;

public interface Sprite2DTap
{
    bool OnTap(Vector3 position);
}
