using System;

namespace PetsPowerDataStructure
{
    /// <summary>
    /// Set of supported low power configuration
    /// </summary>
    [Flags]
    public enum LowPowerConfiguration
    {
        /// <summary>
        /// Powers of two, so DeepSx and SusWellDown can be combined into one value.
        /// </summary>
        None = 0,
        Disabled = 1,
        DeepSx = 2,
        SusWellDown = 4
    }
}
