/*
 * Marks a method with the command names it answers to and checks a given command against them
 * using ordinal, case-insensitive comparison. The constructor copies the params array into a list
 * that callers can read and change but not replace.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace RALNEDEX.Silverlight.Controls.GDL
{
    /// <summary>
    /// Applied at most once per method; that single attribute carries every command name the method
    /// answers to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class GDLCommandAttribute:Attribute
    {
        public GDLCommandAttribute(params string[] commands)
        {
            this.Commands = new List<string>(commands.Length);
            this.Commands.AddRange(commands);
        }

        List<string> commands;
        public List<string> Commands
        {
            get { return commands; }
            private set{commands=value;}
        }

        public bool MatchCommand(string cmd)
        {
            // A new comparer is built on each call, so matching "draw" against a list holding
            // "DRAW" returns true.
            return this.Commands.Contains(cmd, new StringEqualityComparer());
        }

        public class StringEqualityComparer : System.Collections.Generic.IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return x.Equals(y, StringComparison.OrdinalIgnoreCase);
            }
            public int GetHashCode(string obj)
            {
                // A null string hashes to 0 rather than reaching the library comparer.
                if (obj == null) return 0;
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj);
            }
        }
    }
    
}
