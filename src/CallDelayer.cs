/*
 * Schedules a single callback after a delay by tweening its own public timer field with HOTween
 * and running the callback from the tween's completion event. Each DelayCall first cancels any
 * pending call on the same instance, so only the latest one survives. Cancel kills every tween
 * targeting this instance, and isArmed reports whether a call is pending.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class CallDelayer
{
    public float timer;
    private bool _isArmed;

    public bool isArmed { get { return _isArmed; } }

    public void DelayCall(Action action, float delay = 0, UpdateType updateType = UpdateType.Update)
    {
        Cancel();
        // The tween is only a clock that animates timer to delay over delay seconds; the action
        // rides along as a completion parameter and comes back as e.parms[0].
        HOTween.To(this, delay, (new TweenParms()).Prop("timer", delay).UpdateType(updateType).OnComplete(onDelayedCallComplete, action));
        _isArmed = true;
    }

    public void DelayCall(Action<object[]> action, float delay, UpdateType updateType = UpdateType.Update, params object[] parms)
    {
        Cancel();
        // Here the completion parameters are the action and the parms array, so the handler sees
        // two entries and takes the parameterised branch.
        HOTween.To(this, delay, (new TweenParms()).Prop("timer", delay).UpdateType(updateType).OnComplete(onDelayedCallComplete, action, parms));
        _isArmed = true;
    }

    public void Cancel()
    {
        HOTween.Kill(this);
        _isArmed = false;
    }

    private void onDelayedCallComplete(TweenEvent e)
    {
        if (e.parms != null)
        {
            // Two parameters with a non-null second one mean the Action<object[]> form; anything
            // else is tried as a plain Action.
            if (e.parms.Length > 1 && e.parms[1] != null)
            {
                Action<object[]> parmAction = e.parms[0] as Action<object[]>;

                if (parmAction != null)
                {
                    object[] parms = e.parms[1] as object[];

                    // A destroyed Unity object reports "null" from ToString, so a callback whose
                    // target is gone is skipped with a warning; static methods have no target and
                    // always run.
                    if (parmAction.Target == null || parmAction.Target.ToString() != "null")
                    {
                        parmAction.Invoke(parms);
                    }
                    else
                    {
                        Debug.LogWarning("Function " + parmAction.Method.ReflectedType.Name + "." + parmAction.Method.Name + " wants to be called, but it doesn't exist!");
                    }
                }
            }
            else
            {
                Action action = e.parms[0] as Action;

                if (action != null)
                {
                    if (action.Target == null || action.Target.ToString() != "null")
                    {
                        action.Invoke();
                    }
                    else
                    {
                        Debug.LogWarning("Function " + action.Method.ReflectedType.Name + "." + action.Method.Name + " wants to be called, but it doesn't exist!");
                    }
                }
            }
        }

        // Cleared after the completion event is handled, whether or not an action ran.
        _isArmed = false;
    }
}
