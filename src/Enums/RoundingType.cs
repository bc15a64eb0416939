/*
 * Three rounding modes: Ceil is zero, then Floor and Closest.
 */
namespace Utils.Enums
{
    public enum RoundingType
    {
        Ceil = 0,
        Floor,
        Closest
    }
}
