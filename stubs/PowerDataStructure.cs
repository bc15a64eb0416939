// Stand-in for the maker's PowerDataStructure library: the power enums the files use.
namespace PowerDataStructure
{
    public enum SystemState
    {
        S0,
        S3,
        S4,
        S5
    }

    public enum DeepSleepState
    {
        None,
        Sx
    }

    public enum PlatformType
    {
        None,
        Desktop,
        Mobile,
        Server,
        Tablet,
        Notebook
    }

    public enum PowerSource
    {
        AC,
        DC,
        ACDC
    }
}
