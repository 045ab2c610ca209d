/*
 * Basic IDJResourceContext with settable properties and empty Init, Start and Reset hooks, which
 * DJResourcePool calls on check-out and check-in; subclasses override them.
 */
using System;

namespace ZentaVio
{
    public class DJResourceContext : IDJResourceContext
    {
        public object Context { get; set; }

        public int Status { get; set; }
        public int Index { get; set; }
        public object Token { get; set; }
        public object Pool { get; set; }

        public virtual void Init()
        {

        }

        public virtual void Start()
        {

        }

        public virtual void Reset()
        {

        }

    }
}
