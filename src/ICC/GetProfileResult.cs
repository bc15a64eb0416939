using System.Collections.Generic;

namespace Utils.ICC
{
    /// <summary>
    /// Structure Result of GetProfile operation
    /// </summary>
    public class GetProfileResult
    {
        /// <summary>
        /// Constructor of class
        /// </summary>
        public GetProfileResult()
        {
            // Starts empty so the parser can add profiles and index into the list without a null
            // check.
            AvailableProfiles = new List<ProfileInfo>();
        }

        /// <summary>
        /// Results of the tool
        /// </summary>
        public List<ProfileInfo> AvailableProfiles { get; set; }

        /// <summary>
        /// Number of icc profiles
        /// </summary>
        public int number_of_icc_profiles { get; set; }

        /// <summary>
        /// Number of Failsafe profile
        /// </summary>
        public int failsafe_boot_profile_index { get; set; }

        /// <summary>
        /// Selected by
        /// </summary>
        public string icc_profile_is_selected_by { get; set; }

        /// <summary>
        /// Current Boot profile
        /// </summary>
        public int current_boot_profile_index { get; set; }

        /// <summary>
        /// Selected Profile
        /// </summary>
        public ProfileInfo SelectedProfile { get; set; }
    }
}
