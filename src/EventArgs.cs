/*
 * EventArgs subclasses that carry one or two typed values in public fields, set after
 * construction.
 */
using System;

namespace Utils
{
    public class EventArgs<T> : EventArgs
    {
        public T arg;
        public EventArgs() { }
    }

    public class EventArgs<T1, T2> : EventArgs
    {
        public T1 arg1;
        public T2 arg2;
        public EventArgs() { }
    }
}
