/// <summary>
/// Three corner choices; the example map's bar uses NoThing at both ends.
/// </summary>
public enum CornerType
{
    NoThing,
    NoCorner,
    Corner
}
