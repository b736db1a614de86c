/// <summary>
/// type for HTTP Server
/// </summary>
public enum ServerType {
  /// <summary>
  /// LOCAL is 0, so an unassigned field of this type selects LOCAL.
  /// </summary>
  LOCAL,
  TEST,
  BETA,
  LIVE,
  REQUEST_CATCHER
}
