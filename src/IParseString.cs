/*
 * Helpers that parse a single input string by substring or by line. Line positions and counts are
 * passed as int, and Range takes a bottom and a top line number.
 */
namespace Utils
{
    /// <summary>
    /// String parsing helpers
    /// </summary>
    public interface IParseString
    {
        string AfterString(string toParse, string afterString);

        string BeforeString(string toParse, string beforeString);

        bool Contains(string toParse, string check);

        string Head(string toParse, int lineNum);

        int LineAmount(string toParse);

        string[] LinesAfterString(string toParse, string afterString);

        string[] LinesBeforeString(string toParse, string beforeString);

        string Range(string toParse, int bottomLineNum, int topLineNum);

        string Tail(string toParse, int lineNum);
    }
}
