/*
 * Log levels in rising order, from Debug at 0 to Fatal at 4.
 */
namespace BravaTro.Utils.Logging
{
    public enum Severity
    {
        Debug = 0,
        Info,
        Warning,
        Error,
        Fatal
    }
}
