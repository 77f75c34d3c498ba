using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Start-up work found by attribute: runs every [DelayedLoadMethod] once, and lets others find
/// types and methods that carry an attribute.
/// </summary>
public static class InitialLoadManager
{
    private const BindingFlags StaticMethods = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    // Every loaded assembly that can hold game code (this one and each that references it), as
    // Unity scans all of a project's script assemblies.
    private static Type[] GameTypes
    {
        get
        {
            var game = typeof(InitialLoadManager).Assembly.GetName().Name;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetName().Name == game || a.GetReferencedAssemblies().Any(r => r.Name == game))
                .SelectMany(a => a.GetTypes()).ToArray();
        }
    }

    [RuntimeInitializeOnLoadMethod]
    private static void RunDelayedLoadMethods()
    {
        RunMethodsWithAttribute<DelayedLoadMethodAttribute>((type, method, attr) => method.Invoke(null, null));
    }

    public static void FindTypesWithAttribute<TAttr>(Action<Type, TAttr> callback) where TAttr : Attribute
    {
        foreach (var type in GameTypes)
        {
            var attr = type.GetCustomAttribute<TAttr>();
            if (attr != null)
                callback(type, attr);
        }
    }

    public static void RunMethodsWithAttribute<TAttr>(Action<Type, MethodInfo, TAttr> callback) where TAttr : Attribute
    {
        foreach (var type in GameTypes)
        {
            foreach (var method in type.GetMethods(StaticMethods).Where(m => m.DeclaringType == type))
            {
                var attr = method.GetCustomAttribute<TAttr>();
                if (attr != null)
                    callback(type, method, attr);
            }
        }
    }
}
