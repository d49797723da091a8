/*
 * When enabled, optionally swaps the SpriteRenderer's sprite for a random entry of the list, then
 * disables itself so this runs once per enable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

sealed internal class RandomBackground : MonoBehaviour
{
    [SerializeField]
    private List<Sprite> ListSprite;

    [SerializeField]
    private bool isRandomOnStart = false;

    void OnEnable()
    {
        if (isRandomOnStart)
        {
            // Needs at least two sprites. Integer Random.Range excludes its upper bound, so id
            // covers every index, and a null entry leaves the sprite unchanged.
            if (ListSprite != null && ListSprite.Count > 1)
            {
                var id = UnityEngine.Random.Range(0, ListSprite.Count);
                if (ListSprite[id])
                {
                    GetComponent<SpriteRenderer>().sprite = ListSprite[id];
                }
            }
        }

        enabled = false;
    }
}
