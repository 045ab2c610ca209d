/*
 * Marks a property with an order. When no argument is given, CallerLineNumber supplies the source
 * line where the attribute is written.
 */
using System;
using System.Runtime.CompilerServices;

namespace BrideVo.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class OrderedPropertyAttribute : Attribute
    {
        public int Order { get; private set; }

        public OrderedPropertyAttribute([CallerLineNumber]int order = 0)
        {
            this.Order = order;
        }
    }
}
