namespace Utils
{
    /// <summary>
    /// Types of the parameters
    /// </summary>
    public enum AutoParameterTypes
    {
        /// <summary>
        /// Values follow order; TestAnswersSource matches the enum of that name.
        /// </summary>
        Text,
        Bool,
        APSConnector,
        COMPort,
        Path,
        TestAnswersSource
    }

}
