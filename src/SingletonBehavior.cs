using UnityEngine;

/// <summary>
/// One live instance per type, found in the scene on demand; nothing is created when none exists.
/// </summary>
public class SingletonBehavior<T> : MonoBehaviour where T : SingletonBehavior<T>
{
    protected static T _inst;

    public static T Instance
    {
        get
        {
            if (!_inst)
            {
                _inst = FindObjectOfType<T>();
            }
            return _inst;
        }
    }
}
