using System;

namespace Ixnenex
{
    /// <summary>
    /// Hands error messages from non-visual code to the page that shows them.
    /// </summary>
    public static class ErrorHandlingService
    {
        public static event Action<string> ErrorOccurred;

        public static void NotifyError(string message)
        {
            ErrorOccurred?.Invoke(message);
        }
    }
}
