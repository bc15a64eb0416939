namespace Utils.PlatfromDefinitions
{
    /// <summary>
    /// This is a list of every information item that can be used in package vareiuse stage.
    /// </summary>
    public enum PackageDirectoryFormatItems
    {
        /// <summary>
        /// Implicit values follow order; appending new items keeps the existing numbers.
        /// </summary>
        Soc,
        PlatformVersion,
        OS,
        SKU,
        PlatformType,
        /// <summary>
        /// WinBits is last, value 6.
        /// </summary>
        Network,
        //This is 32 bit only or 64 bit and 32 bit - we need that for every EXE and DLL (Can be supported in every GUI FIT - for system and obviously everywhere in /config dir
        WinBits
    }
}
