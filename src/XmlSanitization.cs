using System;
using System.Text;

namespace Utils
{
    public static class XmlSanitization
    {
        public static string Sanitize(string xmlToCheck)
        {
            // An empty string also throws ArgumentNullException, not just null.
            if (string.IsNullOrEmpty(xmlToCheck))
                throw new ArgumentNullException("xmlToCheck");

            StringBuilder sbOutput = new StringBuilder(xmlToCheck.Length);

            // Iterate through characters in the string
            for (int i = 0; i < xmlToCheck.Length; i++)
            {
                char charToCheck = xmlToCheck[i];
                // If the character is valid, append to
                // the output StringBuilder
                if (IsLegalChar(charToCheck) == true)
                {
                    // Characters that fail the check are dropped, not replaced, so the output can
                    // be shorter than the input.
                    sbOutput.Append(charToCheck);
                }
                // A surrogate pair is one character outside the Basic Multilingual Plane, which
                // XML allows.
                else if (char.IsSurrogatePair(xmlToCheck, i))
                {
                    sbOutput.Append(xmlToCheck, i++, 2);
                }
            }
            return sbOutput.ToString();
        }

        // If the character is not a legal Xml character,
        // return false.
        private static bool IsLegalChar(int charToCheck)
        {
            // Each char is checked alone as a UTF-16 unit, so a surrogate, 0xD800 to 0xDFFF, fails
            // here; Sanitize keeps the halves of a whole pair. The check above 0x10FFFF can never
            // match a char.
            return !(charToCheck != 0x9
                && charToCheck != 0xA
                && charToCheck != 0xD
                && charToCheck < 0x20
                || charToCheck > 0xD7FF
                && charToCheck < 0xE000
                || charToCheck > 0xFFFD
                && charToCheck < 0x10000
                || charToCheck > 0x10FFFF);
        }
    }
}
