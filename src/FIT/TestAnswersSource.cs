namespace Utils.FIT
{
    /// <summary>
    /// This is suppose to be a replacement for AnswersSource. 
    /// This is meant to answer the following question: what is teh source of the Test Answers. 
    /// While parameter always indicates parameters that is owned by the FIT (every FIT has it own parameters file), 
    /// ImageValue should always indicated that the valud resulted from some activity of the FIT (aka Bios Configation, etc...) 
    /// </summary>
    public enum TestAnswersSource
    {
        /// <summary>
        /// QuestionsToUser is 0, the default.
        /// </summary>
        QuestionsToUser,
        /// <summary>
        /// Marks an answer taken from values the FIT produced, not from the FIT's own parameters
        /// file.
        /// </summary>
        ImageValues
    }
}
