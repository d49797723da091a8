// Stand-in for the LeanTween tween library: the ease types a tween can take.
public enum LeanTweenType
{
    notUsed = 0,
    linear = 1,
    easeOutQuad = 2,
    easeInQuad = 3,
    easeInOutQuad = 4
}
