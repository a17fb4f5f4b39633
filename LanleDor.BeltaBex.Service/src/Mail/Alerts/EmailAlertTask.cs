using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Mail;
using System.Threading;

using LanleDor.Diagnostics;
using LanleDor.Net.Mail;
using LanleDor.Core.Data;

namespace LanleDor.BeltaBex.Service.Mail.Alerts {
	/// <summary>Worker to send email alerts.</summary>
	public abstract class EmailAlertTask : Worker<SensorReadout> {
		private readonly TraceSource trace = new TraceSource("LanleDor.Net");

		#region Constructor

		/// <summary>Constructs a new instance.</summary>
		/// <param name="mailServerSettings">The mail server settings to use when sending emails.</param>
		public EmailAlertTask(MailServerSettings mailServerSettings) {
			MailServerSettings = mailServerSettings;
		}

		#endregion

		/// <summary>
		/// Runs when an asynchronous send finishes; UserState is the message because SendAsync
		/// passes it as the state.
		/// </summary>
		private void client_SendCompleted(object sender, AsyncCompletedEventArgs e) {
			MailMessage message = (MailMessage)e.UserState;

			// A cancelled send has no error, so it is only traced and not reported.
			if (e.Error == null) {
				if (e.Cancelled) { 
					trace.TraceEvent(TraceEventType.Information, 0, "The email send operation was canceled by the user. Message: " + message.Body); 
				}
				else {
					trace.TraceEvent(TraceEventType.Information, 0, "Message Sent! The message was: " + message.Body); 
				}
			}
			else {
				trace.TraceEvent(TraceEventType.Error, 0, String.Format("Error sending: {0} Error: {1}", message.Body, e.Error.ToString()));
				ErrorReporting.Report(e.Error);
			}
			((SmtpClient)sender).Dispose();
		}

		#region Protected Methods

		/// <summary>Transmits an email over the network just like the classic:
		///			SmtpClient client = new SmtpClient(); client.Send(message);
		///		Except there is a lot of additional error handling without having to muddy up the worker code for each alert task.
		/// </summary>
		/// <param name="message">The message to send.</param>
		protected virtual void TransmitEmail(MailMessage message) {
			// A null message is ignored without any trace.
			if (message != null) {
				// A new SmtpClient is created for each message because one SmtpClient allows only
				// one SendAsync at a time.
				SmtpClient client = new SmtpClient();

				try {
					client.Credentials = MailServerSettings.Credentials;
					client.EnableSsl = MailServerSettings.EnableSsl;
					client.Host = MailServerSettings.Host;
					client.Port = MailServerSettings.Port;
					client.Timeout = 30000; //Timeout in ms.
					client.SendCompleted += new SendCompletedEventHandler(client_SendCompleted);
					
					trace.TraceEvent(TraceEventType.Information, 0, "Sending mail message: " + message.Body);
					// SendAsync returns at once, so delivery failures arrive in
					// client_SendCompleted and the catch below only sees errors raised while
					// starting the send.
					client.SendAsync(message, message);
				}
				catch (Exception ex) {
					trace.TraceEvent(TraceEventType.Error, 0, ex.ToString());
					ErrorReporting.Report(ex);
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>Gets or sets the mail server settings the worker should use when sending emails.</summary>
		public MailServerSettings MailServerSettings { get; protected set; }

		#endregion
	}
}
