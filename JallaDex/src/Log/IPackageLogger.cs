/*
 * Defines a sink for logging outgoing and incoming packages, either as raw bytes, as a message
 * with bytes, or as a message alone, each tagged with a severity.
 */
namespace JallaDex.Log
{
    public interface IPackageLogger
    {
        void LogWritePackage(byte[] package, TypeMessageLogger type = TypeMessageLogger.Info);
        void LogWritePackage(string message, byte[] package, TypeMessageLogger type = TypeMessageLogger.Info);
        void LogWritePackage(string message, TypeMessageLogger type = TypeMessageLogger.Info);
        void LogReadPackage(byte[] package, TypeMessageLogger type = TypeMessageLogger.Info);
        void LogReadPackage(string message, byte[] package, TypeMessageLogger type = TypeMessageLogger.Info);
        void LogReadPackage(string message, TypeMessageLogger type = TypeMessageLogger.Info);
    }

    /// <summary>
    /// Severity passed to the package logging calls, where Info is the default on every overload.
    /// </summary>
    public enum TypeMessageLogger
    {
        Info = 0,
        Error = 1,
        Warning = 2,
    }
}
