using System;

namespace Ralbevel.Exceptions
{
    /// <summary>
    /// What the user has to do with a missing component.
    /// </summary>
    public enum ActionType
    {
        REGISTER
    }

    /// <summary>
    /// A component the program needs is missing or not usable.
    /// </summary>
    public class MissingComponentException : Exception
    {
        public MissingComponentException(string component, ActionType action)
            : base("The component " + component + " is missing. Action: " + action + ".")
        {
            Component = component;
            Action = action;
        }

        public string Component { get; }

        public ActionType Action { get; }
    }
}
