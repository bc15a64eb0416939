// Stand-in for the maker's APSCommon library: platform versions, the field name attribute and
// the power driver interface that APSInfoLogger's caller hands in.
using System;
using PowerDataStructure;

namespace APSCommon.General
{
    /// <summary>
    /// Names are matched against APSPlatformId in the platforms XML.
    /// </summary>
    public enum PlatformVersion
    {
        NONE,
        ME_11
    }
}

namespace APSCommon.Interfaces
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FieldNameAttribute : Attribute
    {
        public FieldNameAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}

namespace APSCommon.Drivers
{
    public interface IAPSDriver
    {
        string GetMeState();

        DeepSleepState GetDeepSleepState();

        PowerSource GetPowerSource();

        SystemState GetSystemState();
    }
}
