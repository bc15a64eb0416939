/*
 * Three controller kinds with implicit values 0 to 2, Other being zero.
 */
namespace Utils.Enums
{
    public enum ControllerType
    {
        Other,
        AHCI,
        RAID
    }
}
