/*
 * Extension methods that run a callback later by starting a small coroutine on the given
 * behaviour. Float overloads wrap the seconds in WaitForSeconds, and the other overloads yield the
 * caller's own instruction. The coroutine belongs to owner, so it stops if owner is destroyed or
 * its GameObject deactivated.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Extensions for MonoBehaviour.
/// 
/// Using this method removes the need for storing a dictionary and cancelling the StartCoroutine
/// </summary>
internal static class MonoBehaviourExtensions
{
    public delegate void InvokeLaterFunc(params object[] parameters);
    public delegate void InvokeLaterFuncNoParams();

    /// <summary>
    /// Yields once, then calls func with the parameters array captured when the call was scheduled.
    /// </summary>
    static IEnumerator InvokeLaterCR(YieldInstruction wait, InvokeLaterFunc func, params object[] parameters)
    {
        yield return wait;

        func(parameters);
    }

    static IEnumerator InvokeLaterNoParamsCR(YieldInstruction wait, InvokeLaterFuncNoParams func)
    {
        yield return wait;

        func();
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so with timeScale 0 the callback waits until time
    /// resumes.
    /// </summary>
    public static void InvokeLater(this MonoBehaviour owner, float time, InvokeLaterFunc func, params object[] parameters)
    {
        owner.StartCoroutine(InvokeLaterCR(new WaitForSeconds(time), func, parameters));
    }

    public static void InvokeLater(this MonoBehaviour owner, float time, InvokeLaterFuncNoParams func)
    {
        owner.StartCoroutine(InvokeLaterNoParamsCR(new WaitForSeconds(time), func));
    }

    public static void InvokeLater(this MonoBehaviour owner, YieldInstruction wait, InvokeLaterFunc func, params object[] parameters)
    {
        owner.StartCoroutine(InvokeLaterCR(wait, func, parameters));
    }

    public static void InvokeLater(this MonoBehaviour owner, YieldInstruction wait, InvokeLaterFuncNoParams func)
    {
        owner.StartCoroutine(InvokeLaterNoParamsCR(wait, func));
    }
}
