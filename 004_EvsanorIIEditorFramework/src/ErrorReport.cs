/*
 * Holds one error message together with the name of the component it concerns and a severity
 * level; the two-argument constructor sets the level to ERROR_LEVEL.Unknown.
 */
namespace Evsanor.IIEditor.Framework
{
    public class ErrorReport
    {
        public string Message = string.Empty;
        public string Component = string.Empty;
        public ERROR_LEVEL Level = ERROR_LEVEL.Unknown;

        public ErrorReport(string componentName, string messageString, ERROR_LEVEL level)
        {
            Component = componentName;
            Level = level;
            Message = messageString;
        }

        public ErrorReport(string componentName, string messageString)
            : this(componentName, messageString, ERROR_LEVEL.Unknown)
        {
        }
    }
}
