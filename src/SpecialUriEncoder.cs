/*
 * Percent-encodes seven characters (* ! - ' ( ) .) and leaves all others, including existing '%'
 * sequences, as they are. Null or empty input throws ArgumentNullException. No replacement text
 * contains any of the targets, so the order of the steps does not change the result; "a.b-c"
 * becomes "a%2Eb%2Dc".
 */
using System;

namespace Utils
{
    public static class SpecialUriEncoder
    {
        public static string EncodeUriUnescapedCharacters(string uriToEncode)
        {
            if (string.IsNullOrEmpty(uriToEncode))
                throw new ArgumentNullException("uriToEncode");
            string target;
            string replaceWith;
            string theOriginal = uriToEncode;
            target = "*";
            replaceWith = "%2A";
            // Contains tests the input rather than the partly encoded text; this gives the same
            // answer because earlier replacements never add a target character.
            if (uriToEncode.Contains(target))
                theOriginal = theOriginal.Replace(target, replaceWith);

            target = "!";
            replaceWith = "%21";
            if (uriToEncode.Contains(target))
                theOriginal = theOriginal.Replace(target, replaceWith);

            target = "-";
            replaceWith = "%2D";
            if (uriToEncode.Contains(target))
                theOriginal = theOriginal.Replace(target, replaceWith);

            target = "'";
            replaceWith = "%27";
            if (uriToEncode.Contains(target))
                theOriginal = theOriginal.Replace(target, replaceWith);

            target = "(";
            replaceWith = "%28";
            if (uriToEncode.Contains(target))
                theOriginal = theOriginal.Replace(target, replaceWith);

            target = ")";
            replaceWith = "%29";
            if (uriToEncode.Contains(target))
                theOriginal = theOriginal.Replace(target, replaceWith);

            target = ".";
            replaceWith = "%2E";
            if (uriToEncode.Contains(target))
                theOriginal = theOriginal.Replace(target, replaceWith);

            return theOriginal;
        }
    }
}
