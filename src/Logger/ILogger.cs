/*
 * Declares the two-level logging contract for info and error messages.
 */
namespace Torritix.SupportAssist.Client.Logger
{
    public interface ILogger
    {
        void Info(string message);

        void Error(string message);
    }
}
