/// <summary>
/// User identity and device details; AnalyticsPacket's hash reads DeviceId, so each event needs a
/// User.
/// </summary>
public class UserInformation
{
    public long UserId { get; set; }
    public string DeviceId { get; set; }
    public string GoogleId { get; set; }
    public string GameCenterId { get; set; }
    public string Username { get; set; }
    public string OS { get; set; }
    public string DeviceName { get; set; }
    public string DeviceModel { get; set; }
}
