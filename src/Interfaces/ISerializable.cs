/*
 * Serialize returns object, so callers must cast the result to its expected form.
 */
namespace Utils.Interfaces
{
    public interface ISerializable
    {
        object Serialize();
    }
}
