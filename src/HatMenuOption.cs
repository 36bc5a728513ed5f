/*
 * A menu option whose hat sprite id 0 marks it as locked.
 */
using System;

[Serializable]
public class HatMenuOption : MenuOption
{
    public bool isLocked
    {
        get { return GetHat() == 0; }
    }

	public HatMenuOption ()
	{
	}
    
    public void SetIsLocked()
    {
        SetHat(0);
    }
}
