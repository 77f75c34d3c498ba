using System;

/// <summary>
/// Marks a static method that InitialLoadManager runs once at start-up.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class DelayedLoadMethodAttribute : Attribute
{
    /// <summary>
    /// Also run after an editor assembly reload; there is no editor here, so it changes nothing.
    /// </summary>
    public bool RunOnAssemblyReload { get; set; }
}
