/*
 * Shows a number as a row of digit sprites, one child per digit, replacing the previous children
 * each time; characters other than 0 to 9 are skipped.
 */
using UnityEngine;

public class SpriteFont : MonoBehaviour
{
    [SerializeField]
    private Sprite[] _sprites = new Sprite[10];

    public void SetText(string text)
    {
        for (var i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        var x = 0f;
        foreach (var c in text)
        {
            if (c < '0' || c > '9') continue;

            var sprite = _sprites[c - '0'];
            var digit = new GameObject(c.ToString(), typeof(SpriteRenderer));
            digit.GetComponent<SpriteRenderer>().sprite = sprite;
            digit.transform.SetParent(transform);
            digit.transform.localPosition = new Vector3(x, 0, 0);
            // Each digit moves x by its sprite width in world units: 64 pixels at 100 pixels per
            // unit gives 0.64, and a missing sprite moves it by 1.
            x += sprite != null ? sprite.rect.width / sprite.pixelsPerUnit : 1f;
        }
    }
}
