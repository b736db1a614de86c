/// <summary>
/// Pivot location for the banner snapping to.
/// </summary>
public enum BannerPivot
{
    /// <summary>
    /// TOP_* members take values 0 to 2 and BOTTOM_* 3 to 5; inserting a member renumbers later
    /// ones.
    /// </summary>
    TOP_LEFT,
    TOP_MIDDLE,
    TOP_RIGHT,
    BOTTOM_LEFT,
    BOTTOM_MIDDLE,
    BOTTOM_RIGHT
}
