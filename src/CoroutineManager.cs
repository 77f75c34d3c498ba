using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines on a host object that survives scene loads.
/// </summary>
public static class CoroutineManager
{
    private static MonoBehaviour _host;

    private class Host : MonoBehaviour
    {
    }

    public static Coroutine Run(IEnumerator routine)
    {
        if (!_host)
        {
            var go = new GameObject("_CoroutineManager");
            Object.DontDestroyOnLoad(go);
            _host = go.AddComponent<Host>();
        }
        return _host.StartCoroutine(routine);
    }
}
