namespace PetsPowerDataStructure
{
    /// <summary>
    /// Supported power command types
    /// </summary>
    public enum PowerCommandType
    {
        /// <summary>
        /// No explicit values, so these take 0, 1 and 2 by order; inserting a member shifts the
        /// later values.
        /// </summary>
        Rco,
        OS,
        Aps
    }
}
