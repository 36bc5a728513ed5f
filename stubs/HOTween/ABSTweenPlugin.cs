// Stand-in for HOTween's ABSTweenPlugin: a custom way of tweening one member, given to TweenParms.Prop.
namespace Holoville.HOTween.Plugins
{
	public abstract class ABSTweenPlugin
	{
	}
}
