/*
 * Flags enum of platform sizes; each member carries a FieldName label, such as 1.5 MB for
 * Size1_5Mb, and Size5Mb | Sba equals 5.
 */
using System;
using APSCommon.Interfaces;

namespace PetsPowerDataStructure
{
    /// <summary>
    /// Supported platform sizes
    /// </summary>
    [Flags]  
    public enum PlatformSize
    {
        None   = 0,
        [FieldName("5 MB")]
        Size5Mb = 1,  
        [FieldName("1.5 MB")]
        Size1_5Mb = 2,
        [FieldName("SBA")]
        Sba = 4
    }
}
