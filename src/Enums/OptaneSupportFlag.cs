/*
 * Support checks as single bits, so several results combine with bitwise OR.
 */
using System;

namespace Utils.Enums
{
    [Flags]
    public enum OptaneSupportFlag
    {
        IsSupported = 0x1,
        IsSupportedCpu = 0x2,
        IsSupportedPreOs = 0x4,
        IsSupportedOs = 0x8,
        IsSupportedPch = 0x10
    }
}
