/*
 * Marks a property as a command-line switch with a name and a description; Parser.FindSwitch
 * compares a switch name against Name, ignoring case.
 */
using System;

namespace PelviRix
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CommandLineSwitchAttribute : Attribute
    {
        public CommandLineSwitchAttribute(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }
    }
}
