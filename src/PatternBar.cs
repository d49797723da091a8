/*
 * Builds a tiled sprite bar matching this object's BoxCollider2D: an optional left end piece, as
 * many whole center tiles as fit, and an optional right end piece. All pieces are children of a
 * separate holder object placed under the same parent. Because of ExecuteInEditMode, Update
 * rebuilds every frame while reCreatedWhenMove is false. Start builds once when the holder is
 * missing or empty, then sets that flag and disables the component. ReCreated rebuilds and clears
 * the flag, so per-frame rebuilding resumes while the component is enabled. Touching an object
 * tagged "Rocket" calls that rocket's Bomb.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof (BoxCollider2D))]
public class PatternBar : MonoBehaviour
{
    public Sprite CenterSprite;
    public Sprite LeftSprite;
    public Sprite RightSprite;
    public Sprite CornerSprite;
    public string SortingLayerName;
    public int SortingOrder;
    public Color SpriteColor;
    public bool FlipX;
    public bool FlipY;
    public bool IsHalfFlip;
    [SerializeField]
    public CornerType LeftCorner;
    [SerializeField]
    public CornerType RightCorner;
    public bool FlipXCornnerLeft;
    public bool FlipYCornnerLeft;
    public bool FlipXCornnerRight;
    public bool FlipYCornnerRight;
    /// <summary>
    /// Holder for the generated tiles. It copies this object's world transform on every rebuild,
    /// but it is not a child, so OnDestroy removes it explicitly.
    /// </summary>
    private GameObject fakeObject;

    /// <summary>
    /// Chooses DontSave, which stays visible in the hierarchy, or HideAndDontSave. Either way the
    /// holder is not saved with the scene.
    /// </summary>
    [SerializeField]
    private bool visibleFakeObject = false;
    /// <summary>
    /// While false, Update calls CreateSprite every frame.
    /// </summary>
    [SerializeField]
    private bool reCreatedWhenMove = false;

    private void Awake()
    {
    }

    private void Start()
    {
        if (fakeObject == null || fakeObject.transform.childCount == 0)
        {
            CreateSprite();
            reCreatedWhenMove = true;
            enabled = false;
        }
    }

    private void Update()
    {
        if (!reCreatedWhenMove)
        {
            CreateSprite();
        }
    }

    /// <summary>
    /// Positions arrive as bottom-left corners in the holder's local space. Adding half the
    /// sprite's size in units places the sprite's bottom-left there when its pivot is centered.
    /// Only center tiles pass addChildren and get hidden in the hierarchy. Local scale and rotation
    /// are reset, so the holder's copied transform governs.
    /// </summary>
    private void _setProperty(GameObject o, Vector3 position, bool addChildren, bool flipX = false, bool flipY = false)
    {
        if (addChildren)
        {
            o.hideFlags = HideFlags.HideInHierarchy;
        }

        SpriteRenderer sprite = o.GetComponent<SpriteRenderer>();
        sprite.sortingLayerName = SortingLayerName;
        sprite.sortingOrder = SortingOrder;
        sprite.color = SpriteColor;
        sprite.flipX = flipX;
        sprite.flipY = flipY;

        position.x += sprite.sprite.rect.width/sprite.sprite.pixelsPerUnit/2;
        position.y += sprite.sprite.rect.height/sprite.sprite.pixelsPerUnit/2;

        o.transform.SetParent(fakeObject.transform);
        o.transform.localPosition = position;
        o.transform.localScale = Vector3.one;
        o.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// Collects the children first and destroys them afterwards, because destroying while walking
    /// child indices would shift the remaining children. The holder itself is kept.
    /// </summary>
    static void _destroy(GameObject obj)
    {
        var childList = new List<GameObject>();
        for (var i = 0; i < obj.transform.childCount; i++)
        {
            var child = obj.transform.GetChild(i);
            childList.Add(child.gameObject);
        }

        foreach (var o in childList)
        {
            DestroyImmediate(o, false);
        }
    }

    public void CreateSprite()
    {
        if (fakeObject == null)
        {
            fakeObject = new GameObject("__Fake__" + name);
            if (transform.parent)
            {
                fakeObject.transform.SetParent(transform.parent);
            }
        }

        _destroy(fakeObject);
        fakeObject.hideFlags = visibleFakeObject ? HideFlags.DontSave : HideFlags.HideAndDontSave;
        fakeObject.transform.position = transform.position;
        fakeObject.transform.localScale = transform.localScale;
        fakeObject.transform.rotation = transform.rotation;

        var crossLeft = LeftSprite;
        var crossRight = RightSprite;
        // NoThing drops that end piece and also clears its serialized flip flags. Corner swaps in
        // CornerSprite.
        switch (LeftCorner)
        {
            case CornerType.NoThing:
                crossLeft = null;
                FlipXCornnerLeft = false;
                FlipYCornnerLeft = false;
                break;
            case CornerType.NoCorner:
                crossLeft = LeftSprite;
                break;
            case CornerType.Corner:
                crossLeft = CornerSprite;
                break;
        }

        switch (RightCorner)
        {
            case CornerType.NoThing:
                crossRight = null;
                FlipXCornnerRight = false;
                FlipYCornnerRight = false;
                break;
            case CornerType.NoCorner:
                crossRight = RightSprite;
                break;
            case CornerType.Corner:
                crossRight = CornerSprite;
                break;
        }

        // End-piece widths are in pixels and are divided by the center sprite's pixelsPerUnit
        // below, so all pieces are assumed to share that density.
        var widthCrossLeft = crossLeft != null ? crossLeft.rect.width : 0;
        var widthCrossRight = crossRight != null ? crossRight.rect.width : 0;

        var col2D = GetComponent<BoxCollider2D>();
        // The bar starts at the collider's left-bottom edge in local units, offset included.
        var xStart = -col2D.size.x/2 + col2D.offset.x;
        var yStart = -col2D.size.y/2 + col2D.offset.y;
        var width = col2D.size.x;

        //Init sprite left
        if (crossLeft)
        {
            var left = new GameObject("0_0", typeof (SpriteRenderer));
            left.GetComponent<SpriteRenderer>().sprite = crossLeft;
            _setProperty(left, new Vector3(xStart, yStart), false, FlipXCornnerLeft, FlipYCornnerLeft);
        }

        // Init sprite center
        var pixelUnit = CenterSprite.pixelsPerUnit;

        // Whole center tiles that fit between the end pieces. With collider width 5, 100 pixels
        // per unit, 50-pixel end pieces and a 100-pixel center: (5 - 0.5 - 0.5) / 1 = 4 tiles. A
        // fractional remainder is dropped, leaving a gap.
        var numSprite = (width - widthCrossLeft/pixelUnit - widthCrossRight/pixelUnit)/(CenterSprite.rect.width/pixelUnit);
        numSprite = Mathf.FloorToInt(numSprite);
        var flip = FlipX;
        var isResetFlip = false;

        for (var i = 1; i <= numSprite; i++)
        {
            var center = new GameObject(0 + "_" + i, typeof (SpriteRenderer));
            center.GetComponent<SpriteRenderer>().sprite = CenterSprite;
            _setProperty(center, new Vector3(xStart + widthCrossLeft/pixelUnit + (i - 1)*CenterSprite.rect.width/pixelUnit, yStart, 0), true, flip, FlipY);
            // Toggles the flip once, after the tile where i first exceeds numSprite/2 - 1. With 4
            // tiles that is after tile 2, so tiles 3 and 4 use the opposite flip. With 5 tiles
            // (limit 1.5) tiles 3 to 5 flip.
            if (IsHalfFlip && !isResetFlip && i > numSprite/2 - 1)
            {
                isResetFlip = true;
                flip = !flip;
            }
        }

        if (crossRight)
        {
            // The right piece sits directly after the last center tile, at the same y.
            var right = new GameObject("0_" + (numSprite + 1), typeof (SpriteRenderer));
            right.GetComponent<SpriteRenderer>().sprite = crossRight;
            _setProperty(right, new Vector3(xStart + widthCrossLeft/pixelUnit + numSprite*CenterSprite.rect.width/pixelUnit, yStart), false, FlipXCornnerRight, FlipYCornnerRight);
        }
    }

    public void ReCreated()
    {
        CreateSprite();
        reCreatedWhenMove = false;
    }

    /// <summary>
    /// Any collision with a "Rocket"-tagged object makes that rocket explode. Rocket.Bomb ignores
    /// repeat calls.
    /// </summary>
    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.tag == "Rocket")
        {
            other.gameObject.GetComponent<Rocket>().Bomb();
        }
    }

    void OnDestroy()
    {
       if(fakeObject)
        {
            Destroy(fakeObject);
            fakeObject = null;
        }
    }
}
