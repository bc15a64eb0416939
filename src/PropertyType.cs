/*
 * Direction of a property: input, output, or both; Input is the default.
 */
namespace Utils
{
    public enum PropertyType
    {
        Input,
        Output,
        InputOutput
    }
}
