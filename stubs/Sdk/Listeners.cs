// Stand-in for the SDKs' callback dispatch: a callback reaches only listeners whose object still exists.
using System;
using System.Collections.Generic;

internal static class Listeners
{
    public static IEnumerable<T> Alive<T>(T handlers) where T : Delegate
    {
        if (handlers == null)
        {
            yield break;
        }
        foreach (Delegate d in handlers.GetInvocationList())
        {
            UnityEngine.Object owner = d.Target as UnityEngine.Object;
            if (d.Target is UnityEngine.Object && owner == null)
            {
                continue;
            }
            yield return (T)d;
        }
    }

    public static void Fire<T>(Action<T> handlers, T arg)
    {
        foreach (Action<T> h in Alive(handlers))
        {
            h(arg);
        }
    }
}
