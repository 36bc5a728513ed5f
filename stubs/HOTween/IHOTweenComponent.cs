// Stand-in for HOTween's IHOTweenComponent: a tween or a sequence.
namespace Holoville.HOTween
{
	public interface IHOTweenComponent
	{
		void Play();
		void Kill();
	}
}
