/*
 * Breaks on its first 2D collision, whatever hit it.
 */
using UnityEngine;

public class BreakableItem : Breakable
{
    void OnCollisionEnter2D(Collision2D other)
    {
        Break();
    }
}
