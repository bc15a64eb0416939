/*
 * Win32 registry change filter bits, combinable to watch several kinds of change.
 */
using System;

namespace Utils.Enums
{
    [Flags]
    public enum RegNotifyChange : uint
    {
        Name = 0x00000001,
        Attributes = 0x00000002,
        LastSet = 0x00000004,
        Security = 0x00000008
    }
}
