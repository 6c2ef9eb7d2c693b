using System;

namespace InteropTools
{
    public static class ExceptionExtension
    {
        /// <summary>
        /// The message followed by those of every inner exception.
        /// </summary>
        public static string GetCompleteExceptionMessage(this Exception exception)
        {
            var message = exception.Message;
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                message += " " + inner.Message;
            }
            return message;
        }
    }
}
