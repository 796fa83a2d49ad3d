using System;

namespace Ralbevel.Mvvm
{
    /// <summary>
    /// Names a view model for the view model locator.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LocatorAttribute : Attribute
    {
        public LocatorAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
