/// <summary>
/// One player level; RequiredXP is the total experience that reaches it.
/// </summary>
public class SharedLevel
{
	public int RequiredXP;
}
