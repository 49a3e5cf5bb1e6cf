/*
 * Collects browsing error messages from error codes and exceptions into one shared static set,
 * then shows them together in a single error notification. Every overload ends by adding a
 * translated or raw message to the set, so a message reported many times is kept once. Callers
 * prepare messages during an operation and later either display or clear them.
 */
using Assets.Scripts.Business;
using Assets.Scripts.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Assets.Scripts.Helpers.BrowsingHelpers
{
    public static class BrowsingErrorMessage
    {
        #region Properties

        /// <summary>
        /// Shared by all callers; being a set, repeated errors appear once in the notification.
        /// </summary>
        private static readonly HashSet<string> ErrorMessages = new HashSet<string>();

        #endregion
        #region Methods
        /// <summary>
        /// Joins the pending messages one per line, shows them, then empties the set; with nothing
        /// pending no notification is shown.
        /// </summary>
        public static void DisplayAllErrorMessages()
        {
            if (ErrorMessages.Any() == false)
                return;
            NotificatorComponent.Instance.Show(string.Join(Environment.NewLine, ErrorMessages.ToArray()), NotificationType.Error);
            ErrorMessages.Clear();
        }
        public static void ClearErrorMessages()
        {
            ErrorMessages.Clear();
        }

        /// <summary>
        /// Text that is not an integer is reported as code -1, which then goes through the same
        /// enum check as any number.
        /// </summary>
        public static void PrepareErrorMessageIfNeeded(string errorCode)
        {
            int errorCodeValue;
            if (int.TryParse(errorCode, out errorCodeValue))
                PrepareErrorMessageIfNeeded(errorCodeValue);
            else
                PrepareErrorMessageIfNeeded(-1);
        }

        /// <summary>
        /// Codes defined in BrowsingError get their own translated text; any other code, such as 42
        /// when undefined, gets the unknown-error text followed by " (42)".
        /// </summary>
        public static void PrepareErrorMessageIfNeeded(int errorCode)
        {
            if (Enum.IsDefined(typeof(BrowsingError), errorCode))
            {
                PrepareErrorMessageIfNeeded((BrowsingError)errorCode);
                return;
            }

            string message = string.Format(LocalizationComponent.TranslateText("BrowsingError.Unknow") + " ({0})", errorCode);
            ErrorMessages.Add(message);
        }

        public static void PrepareErrorMessageIfNeeded(BrowsingError answer)
        {
            var message = LocalizationComponent.TranslateText("BrowsingError." + answer);
            ErrorMessages.Add(message);
        }

        public static void PrepareErrorMessageIfNeeded(Win32Exception exception)
        {
            if (exception == null)
                return;

            ErrorMessages.Add(exception.Message.Trim('\r', '\n'));
        }

        /// <summary>
        /// Win32 errors keep their system message without trailing line breaks, browsing exceptions
        /// use their BrowsingError, and anything else becomes the unknown-error text with the
        /// exception's string form.
        /// </summary>
        public static void PrepareErrorMessageIfNeeded(Exception exception)
        {
            if (exception == null)
                return;

            var win32Exception = exception as Win32Exception;
            if (win32Exception != null)
            {
                PrepareErrorMessageIfNeeded(win32Exception);
                return;
            }

            var browsingException = exception as BrowsingException;
            if (browsingException != null)
            {
                PrepareErrorMessageIfNeeded(browsingException.BrowsingError);
                return;
            }

            string message = string.Format(LocalizationComponent.TranslateText("BrowsingError.Unknow") + " ({0})", exception);
            ErrorMessages.Add(message);
        }
        #endregion
    }

    #region class BrowsingException
    public class BrowsingException : Exception
    {
        #region Ctor
        public BrowsingException(BrowsingError error)
        {
            BrowsingError = error;
        }
        #endregion
        #region Properties
        public BrowsingError BrowsingError
        {
            get;
            set;
        }
        #endregion
    }
    #endregion
}
