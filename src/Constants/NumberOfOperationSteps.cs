namespace Utils.Constants
{
    /// <summary>
    /// Constants which assume the number of operation steps to be executed
    /// </summary>
    public class NumberOfOperationSteps
    {
        /// <summary>
        /// Matches the three disabling statuses in OptaneStatusEnum, up to DisableFinalizingStep3.
        /// </summary>
        public const int DISABLING = 3;
        public const int ENABLING = 2;
    }
}
