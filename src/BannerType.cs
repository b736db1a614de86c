/// <summary>
/// Location of banner.
/// </summary>
public enum BannerType
{
    /// <summary>
    /// CUSTOM follows NONE, so its implicit value is 3; reordering changes the stored numbers.
    /// </summary>
    TOP,
    BOTTOM,
    NONE,
    CUSTOM
}
