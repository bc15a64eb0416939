/*
 * Unsigned 32-bit error codes, named by an operation prefix (Concatenate, Separate) and a layer
 * (Driver, ISDI2), numbered with no gaps or duplicates from 0x00 to 0x30. Because the enum is
 * uint-backed, any raw uint converts to it, but only values in that range have a name, and
 * Enum.IsDefined tells the two apart. New members can continue from 0x31 to keep the sequence
 * unbroken.
 */
namespace Utils.ErrorCodes
{
    public enum OptaneErrorCode : uint
    {
        OptaneEC_Unknown_Error = 0X00000, /// This value should not be returned anywhere

        /// <summary>
        /// Codes 0x01 through 0x0B form the first Concatenate/Driver run. Later Concatenate_Driver
        /// codes resume at 0x1A and 0x28, so the prefix alone does not map to one contiguous range.
        /// </summary>
        OptaneEC_Concatenate_Driver_DisksAreNotValid = 0x00001,
        OptaneEC_Concatenate_Driver_VolumeNotExist = 0x00002,
        OptaneEC_Concatenate_Driver_PlatformNotSupported = 0x00003,
        OptaneEC_Concatenate_Driver_ConcatenationVolumeAlreadyExist = 0x00004,
        OptaneEC_Concatenate_Driver_OsOnWrongDisk = 0x00005,
        OptaneEC_Concatenate_Driver_MigrationSizeTooBig = 0x00006,
        OptaneEC_Concatenate_Driver_MigrationSizeTooSmall = 0x00007,
        OptaneEC_Concatenate_Driver_NoSpaceForMetadata = 0x00008,
        OptaneEC_Concatenate_Driver_InternalError = 0x00009,
        OptaneEC_Concatenate_Driver_ConfigurationNotSupported = 0x0000A,
        OptaneEC_Concatenate_Driver_StartBoundaryTooSmall = 0x0000B,

        /// <summary>
        /// Codes 0x0C to 0x18 form one run that mixes ISDI2 names with and without the Concatenate
        /// prefix.
        /// </summary>
        OptaneEC_Concatenate_ISDI2_AlreadyEnabled = 0x0000C,
        OptaneEC_Concatenate_ISDI2_FastMediaNotClean = 0x0000D,
        OptaneEC_ISDI2_CacheVolumeAlreadyPresent = 0x0000E,
        OptaneEC_ISDI2_FastMediaInvalidForCache = 0x0000F,
        OptaneEC_ISDI2_FastMediaTooSmallForCache = 0x00010,
        OptaneEC_ISDI2_UnallocatedSpaceInvalid = 0x00011,
        OptaneEC_ISDI2_CacheSizeInvalid = 0x00012,
        OptaneEC_ISDI2_BlockCacheCreationFailed = 0x00013,
        OptaneEC_ISDI2_Set_BlockCache_AccelerateModeFailed = 0x00014,
        OptaneEC_Concatenate_ISDI2_AccelerateWithBlockCacheFailed = 0x00015,
        OptaneEC_Concatenate_ISDI2_SpecifiedFileCacheTooBig = 0x00016,
        OptaneEC_Concatenate_ISDI2_NoDiskPairFound = 0x00017,
        OptaneEC_Concatenate_ISDI2_ManyDiskPairsFound = 0x00018,

        /// <summary>
        /// 0x19 stands alone between groups and has no operation prefix.
        /// </summary>
        OptaneEC_Driver_FeatureNotSupported = 0x00019,

        OptaneEC_Concatenate_Driver_DiskPairDiskIdAreEqual = 0x0001A,
        OptaneEC_Concatenate_Driver_DiskPairFastDiskNotSupported = 0x0001B,
        OptaneEC_Concatenate_Driver_DiskPairSlowDiskNotSupported = 0x0001C,
        OptaneEC_Concatenate_Driver_DiskPairFastDiskIsTooBig = 0x0001D,
        OptaneEC_Concatenate_Driver_DiskPairInternalError = 0x0001E,

        OptaneEC_ISDI2_ServiceCommandNotCreated = 0x0001F,
        OptaneEC_ISDI2_MigrationServiceNotFound = 0x00020,
        OptaneEC_ISDI2_MinifilterServiceNotFound = 0x00021,

        OptaneEC_Separate_Driver_ConcatenatedVolumeNotExist = 0x00022,
        OptaneEC_Separate_Driver_MigrationAlreadyRunning = 0x00023,
        OptaneEC_Separate_ISDI2_OptaneVolumeNotFound = 0x00024,
        OptaneEC_ISDI2_DeAccelerateFromBlockCacheFailed = 0x00025,
        /// <summary>
        /// This differs from 0x25 only by the Separate prefix. The two are distinct values, so a
        /// switch must handle each one.
        /// </summary>
        OptaneEC_Separate_ISDI2_DeAccelerateFromBlockCacheFailed = 0x00026,
        OptaneEC_Separate_ISDI2_DestroyingBlockCacheFailed = 0x00027,


        OptaneEC_Concatenate_Driver_DiskInternalError = 0x00028,
        OptaneEC_Concatenate_Driver_DiskVolumeNotExist = 0x00029,
        OptaneEC_Concatenate_Driver_DiskIsNotDisk = 0x0002A,
        OptaneEC_Concatenate_Driver_DiskIncorrectBlockSize = 0x0002B,
        OptaneEC_Concatenate_Driver_DiskTooSmall = 0x0002C,
        OptaneEC_Concatenate_Driver_DiskIncorrectDiskType = 0x0002D,
        OptaneEC_Concatenate_Driver_DiskIncorrectPartitionType = 0x0002E,

        /// <summary>
        /// 0x00002F equals 0x2F, since the extra leading zeros do not change the value. It sits
        /// between 0x2E and 0x30.
        /// </summary>
        OptaneEC_Driver_MetadataOperation_DiskNotExists = 0x00002F,
        OptaneEC_Driver_MetadataOperation_Failed = 0x00030,
    }
}
