using System;

namespace Scripting
{
    /// <summary>
    /// Makes a static method callable from Lua as the global Name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class GlobalScriptFunction : Attribute
    {
        public string Name { get; set; }

        public GlobalScriptFunction(string name)
        {
            Name = name;
        }
    }
}
