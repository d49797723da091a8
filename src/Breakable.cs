/*
 * Breaks an object apart by disabling every Joint2D on its own GameObject.
 */
using UnityEngine;

public class Breakable : MonoBehaviour
{
    public void Break()
    {
        foreach (var joint in GetComponents<Joint2D>())
        {
            joint.enabled = false;
        }
    }
}
