/*
 * Passes delegates to whatever handlers subscribe to the two events, and those handlers decide
 * which thread runs them. With no subscriber, a call does nothing and gives no error.
 */
using System;

namespace Utils
{
    public static class ThreadContextManager
    {
        public static event System.Action<Action<EventArgs>, EventArgs> RunFromMainThreadEvent2;

        public static event System.Action<Action> RunFromMainThreadEvent;

        public static void RunFromMainThread(Action<EventArgs> methodToInvoke, EventArgs args)
        {
            // The method and its arguments are passed through unchanged; this class itself never
            // invokes methodToInvoke.
            if (RunFromMainThreadEvent2 != null)
                RunFromMainThreadEvent2(methodToInvoke, args);
        }

        public static void RunFromMainThread(Action methodToInvoke)
        {
            if (RunFromMainThreadEvent != null)
                RunFromMainThreadEvent(methodToInvoke);
        }
    }
}
