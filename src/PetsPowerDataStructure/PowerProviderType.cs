namespace PetsPowerDataStructure
{
    /// <summary>
    /// Supported power providers
    /// </summary>
    public enum PowerProviderType
    {
        /// <summary>
        /// Implicit values 0 to 4 follow declaration order; Unknown is last, so it is not the
        /// default.
        /// </summary>
        GuiPowerProvider,
        Aps2Driver,
        Aps3Driver,
        TTK2Driver,
        Unknown
    }
}
