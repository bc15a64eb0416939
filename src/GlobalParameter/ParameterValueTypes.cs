namespace Utils.GlobalParameter
{
    /// <summary>
    /// This enum keeps information about parameters value types.
    /// </summary>
    public enum ParameterValueTypes
    {

        /// <summary>
        /// NUMERIC is 0, the default.
        /// </summary>
        NUMERIC,
        BOOL,
        IP,
        MAC,
        REMOTE_INTERFACE,
        OTHER,
        SERIALIZED_OBJECT,
        /// <summary>
        /// SEC and MILLI_SEC mark the unit of time values.
        /// </summary>
        SEC,
        MILLI_SEC
    }
}
