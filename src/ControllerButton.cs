/// <summary>
/// Game pad face and shoulder buttons as the hero movers bind them. The values are slots in the
/// Controls button arrays: A jumps, Y fires, X is the alternative fire (or jump) and LBumper the
/// auto fire.
/// </summary>
public enum ControllerButton
{
	A = (int)Controls.Button.Jump,
	Y = (int)Controls.Button.Fire,
	X = (int)Controls.Button.AltFire,
	LBumper = (int)Controls.Button.AutoFire
}
