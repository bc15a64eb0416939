/*
 * Default and Itself are both 1, and WithMembers (3) combines Itself and Members.
 */
using System;

namespace JetBrains.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = 1,
        Itself = 1,
        Members = 2,
        WithMembers = 3
    }
}
