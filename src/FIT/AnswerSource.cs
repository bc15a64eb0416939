namespace Utils.FIT
{
    /// <summary>
    /// Some test use answers that are aready provided by PETS server.
    /// every FIT should have its own suffic assigned. 
    /// </summary>
    public enum AnswerSource
    {
        /// <summary>
        /// FIT is 0, the default.
        /// </summary>
        FIT,
        PARAMETER
    }
}
