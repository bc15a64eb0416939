/*
 * Three alert levels with explicit values 0 to 2, None being zero.
 */
namespace Utils.Enums
{
    public enum AlertLevels
    {
        None = 0,
        Warning = 1,
        Error = 2
    }
}
