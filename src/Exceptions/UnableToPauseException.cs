/*
 * Exception with the fixed message "Unable to pause"; the details constructor first chains to the
 * parameterless one and then stores the optional details text.
 */
namespace Utils.Exceptions
{
    public class UnableToPauseException : LogicPeTSException
    {
        public string Details
        {
            get;
            private set;
        }

        public UnableToPauseException()
            : base("Unable to pause")
        {

        }

        public UnableToPauseException(string details)
            : this()
        {
            this.Details = details;
        }
    }
}
