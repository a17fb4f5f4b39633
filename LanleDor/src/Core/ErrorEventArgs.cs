/*
 * Event data that carries an exception and an options flag, both fixed at construction, plus a
 * writable Action that a handler can set so the code raising the event can read it back.
 */
using System;
using LanleDor.Diagnostics;

namespace LanleDor.Core
{
	public class ErrorEventArgs : EventArgs
    {
        private Exception exception;
        private bool allowOptions;
        /// <summary>
        /// Starts as None, so the raiser reads None back if no handler assigns Action.
        /// </summary>
        private ErrorResponse action = ErrorResponse.None;

        public ErrorEventArgs(Exception exception, bool allowOptions)
        {
            this.exception = exception;
            this.allowOptions = allowOptions;
        }

        public Exception Exception
        {
            get
            {
                return this.exception;
            }
        }

        public ErrorResponse Action
        {
            get
            {
                return this.action;
            }
            set
            {
                this.action = value;
            }
        }

        public bool AllowOptions
        {
            get
            {
                return this.allowOptions;
            }
        }
    } // End Class ErrorEventArgs
} // End Namespace LanleDor.Core
