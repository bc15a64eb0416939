/*
 * Holds one step parameter as a name, friendly name, string value, description and PropertyType.
 */
using System;

namespace Utils
{
    public class StepParameter
	{
        public String Name { get; set; }
        public String FriendlyName { get; set; }
        public String Value { get; set; }
        public String Description { get; set; }
        public PropertyType Type { get; set; }
	}
}
