namespace Utils.PlatfromDefinitions
{
    /// <summary>
    /// Represents the list of system tools used in PETS.
    /// </summary>
    public enum SystemToolType
    {
        /// <summary>
        /// Represents FIT tool.
        /// </summary>
        FIT,

        /// <summary>
        /// Represents ME Info tool.
        /// </summary>
        MEInfo,

        /// <summary>
        /// Represents TXE tool.
        /// </summary>
        TXEInfo,

        /// <summary>
        /// Represents FPT tool.
        /// </summary>
        FPT,

        /// <summary>
        /// Represents ME FWUpgrade tool.
        /// </summary>
        FWUpdate
    }
}
