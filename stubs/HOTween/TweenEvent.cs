// Stand-in for HOTween's TweenEvent: what a callback with parameters receives.
namespace Holoville.HOTween
{
	public class TweenEvent
	{
		private readonly object[] _parms;

		internal TweenEvent(object[] parms)
		{
			_parms = parms;
		}

		/// <summary>The parameters given to OnComplete, in their order.</summary>
		public object[] parms { get { return _parms; } }
	}
}
