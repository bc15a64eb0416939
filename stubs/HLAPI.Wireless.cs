// Stand-in for the maker's HLAPI wireless types: the link policy values are cast from numbers
// by the callers (3 and 32768), so the enum is int-wide and names none.
namespace HLAPI.Wireless
{
    public enum WiFiLinkPolicy
    {
    }
}
