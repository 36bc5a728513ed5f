// Stand-in for HOTween's TweenParms: the fluent description of a tween (members to tween, ease, delay, callbacks, update loop).
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<PropTween> props = new List<PropTween>();
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal float delay;
		internal Holoville.HOTween.UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal TweenDelegate.TweenCallback onUpdate;
		internal TweenDelegate.TweenCallback onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		/// <summary>Tweens the target's public field or property of that name to endValue.</summary>
		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		/// <summary>Relative: endValue is added to the value the member has when the tween starts.</summary>
		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			props.Add(new PropTween(p_propName, p_endVal, p_isRelative, null));
			return this;
		}

		/// <summary>Moves a Vector3 member along a path.</summary>
		public TweenParms Prop(string p_propName, ABSTweenPlugin p_plugin)
		{
			props.Add(new PropTween(p_propName, null, false, p_plugin));
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			easeType = p_easeType;
			return this;
		}

		/// <summary>Seconds (in the tween's own update time) before it starts and reads its start values.</summary>
		public TweenParms Delay(float p_delay)
		{
			delay = p_delay;
			return this;
		}

		public TweenParms UpdateType(UpdateType p_updateType)
		{
			updateType = p_updateType;
			return this;
		}

		/// <summary>Called after each step that changed the values.</summary>
		public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function)
		{
			onUpdate = p_function;
			return this;
		}

		/// <summary>Called once when the tween reaches its end; a later call replaces the callback.</summary>
		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}

		/// <summary>Called once at the end with a TweenEvent whose parms are p_funcParms.</summary>
		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onCompleteWParms = p_function;
			onCompleteParms = p_funcParms;
			return this;
		}
	}
}
