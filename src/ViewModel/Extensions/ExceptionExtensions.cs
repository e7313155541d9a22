/*
 * Builds readable error text from exceptions. GetErrorString puts the environment and project
 * names stored in the exception's Data ahead of its message. GenerateErrorDetailString applies
 * this to one exception, or to each inner exception of an aggregate with the results joined by
 * newlines. GenerateErrorString uses that aggregate path, or else joins the message with the
 * direct inner exception's message.
 */
using Workstation.Model.Exceptions;
using System;
using System.Linq;
using System.Text;
using Workstation.Model.DTO;

namespace Workstation.ViewModel.Extensions
{
    public static class ExceptionExtensions
    {
        public static string GenerateErrorDetailString(this AggregateException exceptions)
        {
            return string.Join("\n", exceptions.InnerExceptions.Select(e => e.GetErrorString()));
        }

        public static string GenerateErrorDetailString(this Exception exception)
        {
            return exception.GetErrorString();
        }

        private static string GetErrorString(this Exception ex)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // A prefix is added only when the key exists and its value is a non-empty string; a
            // value of another type reads as null through `as` and is skipped. For example,
            // environment "Prod", project "Sales" and message "Timeout" give "[Environment: Prod]
            // [Project: Sales] Timeout".
            if (ex.Data.Contains(ExceptionsConstants.ENVIRONMENT_NAME) && !string.IsNullOrEmpty(ex.Data[ExceptionsConstants.ENVIRONMENT_NAME] as string))
            {
                stringBuilder.Append(string.Format("[Environment: {0}] ", ex.Data[ExceptionsConstants.ENVIRONMENT_NAME]));
            }

            if (ex.Data.Contains(ExceptionsConstants.PROJECT_NAME) && !string.IsNullOrEmpty(ex.Data[ExceptionsConstants.PROJECT_NAME] as string))
            {
                stringBuilder.Append(string.Format("[Project: {0}] ", ex.Data[ExceptionsConstants.PROJECT_NAME]));
            }

            stringBuilder.Append(ex.Message);
            return stringBuilder.ToString();
        }

        public static string GenerateErrorString (
            this Exception ex,
            string innerExceptionFormat = "{0}\n{1}")
        {
            var message = ex.Message;

            // An aggregate ignores innerExceptionFormat and lists each of its inner exceptions one
            // level deep.
            if (ex is AggregateException)
            {
                message = (ex as AggregateException).GenerateErrorDetailString();
            }
            else if (ex.InnerException != null && innerExceptionFormat != null)
            {
                // Only the direct inner exception's message is used, so the default gives
                // "outer\ninner". Passing a null format keeps just the outer message.
                message = string.Format(
                                        innerExceptionFormat,
                                        message,
                                        ex.InnerException.Message
                                       );
            }

            return message;
        }
    }
}
