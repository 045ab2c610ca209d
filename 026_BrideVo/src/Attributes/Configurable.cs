/*
 * Marks a property as configurable. The name property holds an optional explicit name and stays
 * null when none is given.
 */
using System;

namespace BrideVo.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    sealed class Configurable : Attribute
    {
        public String name { get; private set; }

        public Configurable()
        {
        }

        public Configurable(String name = null)
        {
            if (name != null)
            {
                this.name = name;
            }
        }
    }
}
