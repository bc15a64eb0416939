/*
 * Three-way classification of general parameter values; ANDROID is 0 by default.
 */
namespace Utils
{
    public enum GeneralParameterValueTypes
    {
        ANDROID,
        GRANTLY,
        OTHER
    }
}
