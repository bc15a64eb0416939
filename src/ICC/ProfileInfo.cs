/*
 * Name and base of one profile parsed from the tool's profile listing.
 */
namespace Utils.ICC
{
    public class ProfileInfo
    {
        public string ProfileName { get; set; }
        public string ProfileBase { get; set; }
    }
}
