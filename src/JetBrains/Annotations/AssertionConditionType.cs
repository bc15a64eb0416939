/*
 * Four conditions an assertion can test: true, false, null or not null.
 */
namespace JetBrains.Annotations
{
    public enum AssertionConditionType
    {
        IS_TRUE,
        IS_FALSE,
        IS_NULL,
        IS_NOT_NULL
    }
}
