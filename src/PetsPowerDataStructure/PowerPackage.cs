using System;

namespace PetsPowerDataStructure
{
    /// <summary>
    /// Supported power packages (Used for Proxr/Cproxr platforms)
    /// </summary>
    [Flags]
    public enum PowerPackage
    {
        /// <summary>
        /// Flags values are powers of two, so a platform can report several packages at once.
        /// </summary>
        None    = 0,
        Unknown = 1,
        Pp1     = 2,
        Pp2     = 4,
    }
}
