/*
 * Names four travel directions, with None as the zero default.
 */
namespace ZALTELIO.Utilities.Enum
{
    public enum CourseType
    {
        None = 0,
        Forward = 1,
        Back = 2,
        Right = 3,
        Left = 4,
    }
}
