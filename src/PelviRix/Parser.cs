/*
 * Fills the public properties of a target object from a command line by reflection. Parse first
 * gives each string property that is still null a value from AppSupport.pa, then reads every token
 * after the first. Each /name or -name switch, with an optional :value or =value, goes to the
 * property whose CommandLineSwitchAttribute FindSwitch matches, and the property's type picks the
 * conversion.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace PelviRix
{
    public class Parser
    {
        private readonly string commandLine;
        private readonly object target;

        public Parser(string commandLine, object target)
        {
            this.commandLine = commandLine;
            this.target = target;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Parse()
        {
            foreach (PropertyInfo property in target.GetType().GetProperties())
            {
                if (property.PropertyType == typeof(string) && property.GetValue(target) == null)
                {
                    property.SetValue(target, AppSupport.pa(0x6dc));
                }
            }

            // A token is a run of non-space characters in which quoted parts may hold spaces, so
            // /SetFileName:"C:\My Scans\a.pdf" stays whole; its quotes are dropped just below.
            MatchCollection tokens = Regex.Matches(commandLine, "(?:\"[^\"]*\"|\\S)+");

            // The first token is the program's own path.
            for (int i = 1; i < tokens.Count; i++)
            {
                string token = tokens[i].Value.Replace("\"", "");

                if (token.Length < 2 || (token[0] != '/' && token[0] != '-'))
                {
                    continue;
                }

                // Only the first colon or equals sign splits, so /SetFileName:C:\a.pdf gives the
                // name SetFileName and the value C:\a.pdf.
                int split = token.IndexOfAny(new[] { ':', '=' });
                string name = (split < 0) ? token.Substring(1) : token.Substring(1, split - 1);
                string value = (split < 0) ? null : token.Substring(split + 1);
                PropertyInfo property = Parser.FindSwitch(target.GetType(), name);

                if (property == null)
                {
                    Console.WriteLine("Unknown switch: " + token);
                }
                else if (property.PropertyType == typeof(bool))
                {
                    // A bare switch, or any value but 0 or false in any case, sets true;
                    // /ShowUI:no is true.
                    property.SetValue(target, value == null || (value != "0" && !value.Equals("false", StringComparison.OrdinalIgnoreCase)));
                }
                else if (property.PropertyType == typeof(int))
                {
                    int number;

                    // A missing or non-numeric value stores Parameters.INT_NOT_SET.
                    property.SetValue(target, int.TryParse(value, out number) ? number : Parameters.INT_NOT_SET);
                }
                else
                {
                    property.SetValue(target, value ?? "");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PropertyInfo FindSwitch(Type type, string name)
        {
            foreach (PropertyInfo property in type.GetProperties())
            {
                CommandLineSwitchAttribute attribute = property.GetCustomAttribute<CommandLineSwitchAttribute>();

                if (attribute != null && attribute.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    return property;
                }
            }

            return null;
        }
    }
}
