/// <summary>
/// Search filters: username, country and a minimum trophy count.
/// </summary>
public class UserSearchRequest
{
    public string Username { get; set; }
    public string Country { get; set; }
    public int MinTrophies { get; set; }
}
