namespace Utils.DataStruct
{
    /// <summary>
    /// An enum for ReadMethod.
    /// </summary>
    public enum PowerSettingsReadMethod
    {

        /// <summary>
        /// Memory Mapped IO
        /// </summary>
        MMIO,

        /// <summary>
        /// PCI Configuration
        /// </summary>
        PCIConfiguration,
    }
}
