using System;

namespace PetsPowerDataStructure
{
    /// <summary>
    /// Possible low power configurations
    /// </summary>
    [Flags]
    public enum LowPowerPolicy
    {
        /// <summary>
        /// Combined low power modes such as S5S4 are distinct bits, not unions of S5 and S4.
        /// </summary>
        None = 0,
        Disabled = 1,
        S5 = 2,
        S5S4 = 4,
        S5S4S3 = 8,
        S4 = 16
    }
}
