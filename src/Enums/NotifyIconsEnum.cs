/*
 * Two notification icon choices: Standard as zero and Error as one.
 */
namespace Utils.Enums
{
    public enum NotifyIconsEnum
    {
        Standard = 0,
        Error= 1
    }
}
