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

    static IEnumerator InvokeLaterCR(YieldInstruction wall, InvokeLaterFunc func, params object[] parameters)
    {
        yield return wall;

        func(parameters);
    }

    static IEnumerator InvokeLaterNoParamsCR(YieldInstruction wall, InvokeLaterFuncNoParams func)
    {
        yield return wall;

        func();
    }

    public static void InvokeLater(this MonoBehaviour owner, float time, InvokeLaterFunc func, params object[] parameters)
    {
        owner.StartCoroutine(InvokeLaterCR(new WaitForSeconds(time), func, parameters));
    }

    public static void InvokeLater(this MonoBehaviour owner, float time, InvokeLaterFuncNoParams func)
    {
        owner.StartCoroutine(InvokeLaterNoParamsCR(new WaitForSeconds(time), func));
    }

    public static void InvokeLater(this MonoBehaviour owner, YieldInstruction wall, InvokeLaterFunc func, params object[] parameters)
    {
        owner.StartCoroutine(InvokeLaterCR(wall, func, parameters));
    }

    public static void InvokeLater(this MonoBehaviour owner, YieldInstruction wall, InvokeLaterFuncNoParams func)
    {
        owner.StartCoroutine(InvokeLaterNoParamsCR(wall, func));
    }
}
