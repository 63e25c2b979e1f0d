/*
 * Holds a player's role name, level and icon, all as text, for one server entry.
 */
namespace GameLib
{
public class SDK_UserInfo 
{
	public string name;
	public string lv;
	public string icon;

    public SDK_UserInfo()
	{
		
	}

	public SDK_UserInfo(string _name, string _lv, string _icon)
	{
		name = _name;
		lv = _lv;
		icon = _icon;
	}

	public override string ToString ()
	{
		return "name: " + name + "|lv: " + lv + "|icon: " + icon;
	}
}
}
