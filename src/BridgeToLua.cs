/*
 * Lets Lua code build DOTween sequences. Each call appends one step to the given Sequence, so the
 * steps play in the order they were added.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using DG.Tweening;
using LuaInterface;
public class BridgeToLua
{
    public static void TweenTo(Sequence seq, float start, float end, float time, LuaFunction setter, LuaFunction callback = null)
    {
        // The Lua setter receives every interpolated value from start to end over time seconds.
        seq.Append(DOTween.To(delegate (float v) {
            setter.Call(v);
        }, start, end, time));
        if (callback != null)
        {
            TweenCallback(seq, callback);
        }
    }

    public static void TweenCallback(Sequence seq, LuaFunction callback)
    {
        seq.AppendCallback(delegate () {
            callback.Call();
        });
    }

    public static void TweenInterval(Sequence seq, float val)
    {
        seq.AppendInterval(val);
    }
}
