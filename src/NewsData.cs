/// <summary>
/// Plain container holding a news item's header, message and timestamp, all stored as unparsed
/// strings.
/// </summary>
public class NewsData
{
	public string Header;
	public string Message;
	public string TimeStamp;
}
