/*
 * Flags set of power operations, grouped by the OS, Rco and Aps prefixes in their names, plus
 * standalone actions. Each member is a distinct power of two up to 131072, so several can be
 * combined in one value.
 */
using System;

namespace PetsPowerDataStructure
{
    /// <summary>
    /// Suggested power operations that should be executed
    /// </summary>
    [Flags]
    public enum PowerOperation
    {
        /// <summary>
        /// No suggested operation 
        /// (Shouldn't be used)
        /// </summary>
        None                  = 0,
        /// <summary>
        /// For example, OSSleep | MagicPacket is 4097, and HasFlag(MagicPacket) is true on that
        /// value.
        /// </summary>
        OSSleep               = 1,
        OSHibernate           = 2,
        OSShutdown            = 4,
        OSReset               = 8,
        RcoShutdown           = 16,
        RcoPowerCycle         = 32,
        RcoPowerUp            = 64,
        RcoReset              = 128,
        ApsReset              = 256,
        ApsPowerButtonOverride= 512,
        ApsPowerOn            = 1024,
        ApsPowerOff           = 2048,
        MagicPacket           = 4096,
        AlarmClock            = 8192,
        ConnectPowerSource    = 16384,
        ClearCmos             = 32768,
        S0I3                  = 65536,
        GlobalReset           = 131072,
    }
}
