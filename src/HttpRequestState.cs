/// <summary>
/// Network states.
/// </summary>
public enum HttpRequestState
{
    /// <summary>
    /// INIT is 0 and NETWORK_ERROR is 4; inserting a member renumbers every member after it.
    /// </summary>
    INIT,
    STARTED,
    SUCCESS,
    HTTP_ERROR,
    NETWORK_ERROR
}
