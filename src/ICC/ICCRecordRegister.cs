/*
 * One register check: its name, expected value, bit mask and whether a mismatch counts as an error
 * or only a warning.
 */
using log4net;

namespace Utils.ICC
{
    class ICCRecordRegister
    {
        public string Name { get; set; }
        public uint Value { get; set; }
        public FailureBehaviour FailureStatus { get; set; }
        public uint Mask { get; set; }

        public enum FailureBehaviour
        {
            Error,
            Warning
        };
    }
}
