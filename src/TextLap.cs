/// <summary>
/// Text helpers beside MathLap.
/// </summary>
public static class TextLap
{
	/// <summary>
	/// The one-character ellipsis, which takes the place of three dots in text shown on screen.
	/// </summary>
	public const string DotDotDot = "\u2026";
}
