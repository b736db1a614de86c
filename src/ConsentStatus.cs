/// <summary>
/// Consent status
/// </summary>
public enum ConsentStatus
{
    /// <summary>
    /// Explicit values keep each status number fixed if members are reordered; UNKNOWN is the
    /// default.
    /// </summary>
    UNKNOWN = 0,
    NOT_REQUIRED = 1,
    REQUIRED = 2,
    OBTAINED = 3
}
