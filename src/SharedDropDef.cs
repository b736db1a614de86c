using System.Collections.Generic;

public class SharedDropDef
{
	public string ID;

	public List<SharedDropReward> rewards;
}
