using System;
using System.Collections.Generic;
using LanleDor.Core;

namespace LanleDor.Diagnostics
{
    /// <summary>
    /// The one place where the programs report errors: every reported error goes to each listener,
    /// and <see cref="GetResponse(Exception, bool, bool, ErrorResolutionContext, UserDamageLevel)"/>
    /// also asks the <see cref="ErrorResponder"/> what to do next.
    /// </summary>
    public static class ErrorReporting
    {
        private static readonly Dictionary<string, IErrorListener> listeners = new Dictionary<string, IErrorListener>();

        public static IErrorReportSubmissionProvider ErrorReportSubmissionProvider { get; set; }

        public static IErrorResponder ErrorResponder { get; set; }

        public static void AddListener(string name, IErrorListener listener)
        {
            lock (listeners)
            {
                listeners[name] = listener;
            }
        }

        public static void Report(Exception exception)
        {
            lock (listeners)
            {
                foreach (var listener in listeners.Values)
                {
                    try
                    {
                        listener.Log(exception);
                    }
                    catch
                    {
                        // A listener that fails must not hide the error from the others.
                    }
                }
            }
        }

        public static ErrorResponse GetResponse(Exception exception)
        {
            return GetResponse(exception, false);
        }

        public static ErrorResponse GetResponse(Exception exception, bool allowOptions)
        {
            return GetResponse(exception, allowOptions, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
        }

        public static ErrorResponse GetResponse(Exception exception, bool allowOptions, bool report,
            ErrorResolutionContext context, UserDamageLevel damageLevel)
        {
            if (report)
            {
                Report(exception);
            }

            var e = new ErrorEventArgs(exception, allowOptions);
            if (ErrorResponder != null)
            {
                ErrorResponder.Respond(e, context, damageLevel);
            }
            return e.Action;
        }
    }
}
