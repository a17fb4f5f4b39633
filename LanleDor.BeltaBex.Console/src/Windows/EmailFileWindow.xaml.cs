/*
 * Emails the file at FilePath using a FileMailer, with Subject and Body supplied through bindings.
 * The send button toggles: when the mailer is idle it starts an asynchronous send, switches its
 * caption to Cancel and shows the progress grid; while busy it cancels the send. The
 * SendFileCompleted handler restores the button and progress grid and reports an error or a
 * success. A cancelled send without an error shows no message.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using LanleDor.Data;
using LanleDor.Diagnostics;
using LanleDor.Net.Mail;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class EmailFileWindow : Window
	{
		FileMailer mailer;

		#region Constructor

		public EmailFileWindow(string filePath)
		{
			InitializeComponent();

			this.mailer = new FileMailer();
			this.mailer.SendFileCompleted += new AsyncCompletedEventHandler(mailer_SendFileCompleted);
			this.FilePath = filePath;
			this.DataContext = this;
		}

		#endregion

		#region Event Handlers

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// A new delegate for the same target and method compares equal, so this removes the
			// handler added in the constructor.
			this.mailer.SendFileCompleted -= new AsyncCompletedEventHandler(mailer_SendFileCompleted);
		}

		private void mailer_SendFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			CompleteSendFile(e);
		}

		#endregion

		#region Button Event Handlers

		private void sendButton_Click(object sender, RoutedEventArgs e)
		{
			if (this.mailer.IsBusy)
			{
				this.mailer.CancelSendFile();
			}
			else
			{
				SendFile();
			}
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		#endregion

		#region Event Action Methods
		private void SendFile()
		{
			this.sendButton.Content = "Cancel";
			this.progressGrid.Visibility = Visibility.Visible;
			this.mailer.SendFile(this.FilePath, this.Subject, this.Body);
		}

		private void CompleteSendFile(AsyncCompletedEventArgs e)
		{
			this.sendButton.Content = "Send";
			this.progressGrid.Visibility = Visibility.Hidden;

			// Error is checked before Cancelled, so a failed send always reports its exception
			// message.
			if (e.Error != null)
			{
				string msg = string.Format("An error was encountered during the send operation. " + 
					"The message was {0}", e.Error.Message);
				MessageBox.Show(msg, "Send Failed", MessageBoxButton.OK, MessageBoxImage.Information);
			}
			else if (e.Cancelled == false)
			{
				MessageBox.Show("File sent successfully!", "Send Successful", MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		#endregion

		#region Bound Properties

		public string FilePath
		{
			get;
			private set;
		}

		public string FileSize
		{
			get
			{
				// Computed from disk on every read, so it reflects the file's current length.
				FileInfo fileInfo = new FileInfo(this.FilePath);

				// The converter receives "KB" as its parameter, and the result is followed by the
				// literal " KB".
				object size = new FileLengthConverter().Convert(fileInfo.Length, typeof(long), "KB", System.Globalization.CultureInfo.InvariantCulture);
				return string.Format("{0} KB", size);
			}
		}

		public string Subject
		{
			get;
			set;
		}

		public string Body
		{
			get;
			set;
		}

		#endregion
	}
}
