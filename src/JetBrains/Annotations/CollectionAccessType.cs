/*
 * UpdatedContent (6) contains the ModifyExistingContent bit (2) plus bit 4.
 */
using System;

namespace JetBrains.Annotations
{
    [Flags]
    public enum CollectionAccessType
    {
        None = 0,
        Read = 1,
        ModifyExistingContent = 2,
        UpdatedContent = 6
    }
}
