/*
 * Status values numbered from Disabled at zero upward in declaration order, so inserting a member
 * shifts every value after it. For example, Enabled is 1 and PinningFileCacheFull is 21.
 */
namespace Utils.Enums
{
    public enum OptaneStatusEnum
    {
        Disabled = 0,
        Enabled,
        EnablingStarted,
        EnablingProgress,
        EnablingCompleted,
        /// <summary>
        /// The three disabling steps take values 5, 6 and 7.
        /// </summary>
        DisablingProgressStep1,
        DisablingProgressStep2,
        DisableFinalizingStep3,
        DisablingCompleted,
        FatalError,
        Disconnected,
        CheckerFailed,
        CheckerPassed,
        Rebuild,
        RestartRequiredAfterEnable,
        RestartRequiredAfterDisable,
        WarningBeforeEnabling,
        OptaneEvent,
        EnabledWithSmartEventOnFast,
        EnabledWithSmartEventOnSlow,
        PinningOperationFailedInfo,
        PinningFileCacheFull
    }
}
