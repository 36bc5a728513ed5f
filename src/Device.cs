/// <summary>
/// Device-wide slots in the Controls button arrays. AnyButton is held while any button is held.
/// </summary>
public enum Device
{
	AnyButton = (int)Controls.Button.AnyButton
}
