/*
 * Single-use, method-only attribute that tags console page methods and carries a DebugOnly flag
 * and a Name.
 */
using System;

namespace DRARITEC.PatrolQuest.Utility.DeveloperConsole
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public class DeveloperConsolePageAttribute : Attribute
    {
        public bool DebugOnly { get; set; }

        public string Name { get; set; }
    }
}
