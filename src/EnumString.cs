/*
 * Returns the Value of the first FieldNameAttribute declared on a field, or null when the field is
 * null or has no such attribute.
 */
using System.Reflection;
using APSCommon.Interfaces;

namespace Utils
{
    public static class EnumString
    {
        public static string GetName(FieldInfo fieldInfo)
        {
            string result = null;

            // Inherited attributes are ignored because of the false argument.
            if (((fieldInfo?.GetCustomAttributes(typeof(FieldNameAttribute), false))is FieldNameAttribute[] ctaArray) && (ctaArray.Length > 0))
            {
                result = ctaArray[0].Value;
            }

            return result;
        }
    }
}
