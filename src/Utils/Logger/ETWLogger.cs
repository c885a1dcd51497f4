namespace Utils.Logger {
    using System;
    using System.Diagnostics.Tracing;

    /// <summary>
    /// ETW provider of the data layer. Every failure the repositories catch is written as one
    /// error-level event, so an EventListener, dotnet-trace or ETW sees it.
    /// </summary>
    public sealed class ETWLogger : EventSource {
        /// <summary>
        /// The one instance of the provider.
        /// </summary>
        public static readonly ETWLogger Instance = new ETWLogger();

        private ETWLogger() {
        }

        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="exception">The caught exception.</param>
        /// <param name="methodName">Name of the method that caught it.</param>
        [NonEvent]
        public void LogException(Exception exception, string methodName) {
            Exception(methodName, exception.Message);
        }

        [Event(1, Level = EventLevel.Error, Message = "{0}: {1}")]
        private void Exception(string methodName, string message) {
            WriteEvent(1, methodName, message);
        }
    }
}
