/*
 * Enum with two bitness values, x32 and x64, in the tools namespace.
 */
namespace TELVAREN.Tools
{
    public enum Architecture
    {
        x32,
        x64
    }
}
