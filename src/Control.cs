/// <summary>
/// GUI actions as slots in the Controls button arrays. Action is the mouse click the menus use.
/// </summary>
public enum Control
{
	Action = (int)Controls.Button.BUTTON1
}
