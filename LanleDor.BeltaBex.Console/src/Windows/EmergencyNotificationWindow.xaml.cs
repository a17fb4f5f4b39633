/*
 * Collects the target of an emergency broadcast, either all sensors or one enabled unique ID, and
 * optionally an email to a chosen address group with a stored or typed message. OK runs IsValid
 * first. If email is chosen, the message is built from the current selections and sent
 * asynchronously over SMTP with settings from BeltaBexConfiguration. The window closes with a true
 * result even if building or sending the mail fails: the error is reported, and the outcome of the
 * send appears later in a message box. The public properties expose the selections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Windows;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.Core.IO;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class EmergencyNotificationWindow : Window
	{

		public EmergencyNotificationWindow()
		{
			InitializeComponent();
			DataContext = this;
		}

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			if (IsValid()) {
				if (IsSendEmailSelected) {
					// An exception here, such as one for a group with no addresses, is reported
					// but does not stop the dialog from returning true.
					try {
						SendEmergencyEmail();
					} catch (Exception ex) {
						ErrorReporting.GetResponse(ex);
					}
				}
				DialogResult = true;
			}
		}

		/// <summary>
		/// Returns false at the first failing rule after showing its error. An individual broadcast
		/// needs a selected ID. With email on, an existing message needs a selected message, a
		/// custom one needs non-empty text, and an address group is always required.
		/// </summary>
		private bool IsValid()
		{
			if (broadcastIndividualRadioButton.IsChecked.GetValueOrDefault(false) && uniqueIDsComboBox.SelectedItem == null) {
				this.DisplayInputError("A unique ID must be selected to put into an emergency state.");
				return false;
			} else if (sendEmailCheckBox.IsChecked.GetValueOrDefault(false)) {
				if (useExistingMessageRadioButton.IsChecked.GetValueOrDefault(false)) { 
					if (messageComboBox.SelectedItem == null) {
						this.DisplayInputError("A message must be selected to send.");
						return false;
					}
				} else if (string.IsNullOrEmpty(customMessageTextBox.Text)) {
					this.DisplayInputError("A custom message to send must be created.");
					return false;
				}
				if (groupsComboBox.SelectedItem == null) {
					this.DisplayInputError("A group must be selected to send the message to.");
					return false;
				}
			}
			return true;
		}

		public List<string> AvailableUniqueIDs
		{
			get
			{
				var sensorsRepository = new SensorRepository();
				List<string> availableSensors = new List<string>();
				// Only enabled sensors are listed, sorted by unique ID, as "ID (display name)"
				// strings; BroadcastToUniqueID relies on the ID being at the front.
				foreach (var sensor in sensorsRepository.GetSensors().Where(s => s.IsEnabled).OrderBy(s => s.UniqueID))
				{
					availableSensors.Add(string.Format("{0} ({1})", sensor.UniqueID, sensor.DisplayName));
				}
				return availableSensors;
			}
		}

		public List<EmailMessage> AvailableEmailMessages
		{
			get
			{
				var messagesRepository = new EmailMessageRepository();
				return messagesRepository.GetMessages();
			}
		}

		public List<EmailAddressGroup> AvailableEmailAddressGroups
		{
			get
			{
				var groupsRepository = new EmailAddressGroupRepository();
				return groupsRepository.GetGroups();
			}
		}

		public bool IsSetToAll
		{
			get { return broadcastToAllRadioButton.IsChecked.GetValueOrDefault(false); }
		}

		public string CustomEmailMessage
		{
			get { return customMessageTextBox.Text; }
		}

		public EmailMessage SelectedEmailMessage
		{
			get { return messageComboBox.SelectedItem as EmailMessage; }
		}

		public EmailAddressGroup SelectedEmailAddressGroup
		{
			get { return groupsComboBox.SelectedItem as EmailAddressGroup; }
		}

		public string BroadcastToUniqueID
		{
			// Recovers the ID from the "ID (display name)" text by taking its first
			// UniqueId.Length characters.
			get { return ((string) uniqueIDsComboBox.SelectedItem).Substring(0, LanleDor.Core.Data.UniqueId.Length); }
		}

		public bool IsSendEmailSelected
		{
			get { return sendEmailCheckBox.IsChecked.GetValueOrDefault(false); }
		}

		public bool IsSendExistingMessageSelected
		{
			get { return useExistingMessageRadioButton.IsChecked.GetValueOrDefault(false); }
		}

		public bool IsSendCustomMessageSelected
		{
			get { return useCustomMessageRadioButton.IsChecked.GetValueOrDefault(false); }
		}

		private void SendEmergencyEmail()
		{
			var messageToSend = CreateEmailMessageToSend();

			var client = new SmtpClient(BeltaBexConfiguration.Default.MailServerAddress,
				BeltaBexConfiguration.Default.MailServerPort);
			// SendAsync returns before the send ends, so the message and client are disposed here,
			// after the result has been shown.
			client.SendCompleted += (sender, e) =>
			                        	{
			                        		if (e.Error == null) {
			                        			MessageBox.Show("The email was successfully sent!", "Email Sent!", MessageBoxButton.OK, MessageBoxImage.Information);
			                        		} else {
			                        			MessageBox.Show(e.Error.Message, "Email Failed", MessageBoxButton.OK, MessageBoxImage.Error);
			                        		}
			                        		messageToSend.Dispose();
			                        		client.Dispose();
			                        	};
			// Credentials are set only when both the user name and the password are configured;
			// otherwise the client gets none.
			if (!string.IsNullOrEmpty(BeltaBexConfiguration.Default.MailServerUserName) && 
				!string.IsNullOrEmpty(BeltaBexConfiguration.Default.MailServerPassword)) {
				client.Credentials = new NetworkCredential(BeltaBexConfiguration.Default.MailServerUserName, BeltaBexConfiguration.Default.MailServerPassword);
			}
			client.EnableSsl = BeltaBexConfiguration.Default.IsMailServerUsingSsl;
			// Timeout is in milliseconds, so 5000 is five seconds.
			client.Timeout = 5000;
			client.SendAsync(messageToSend, null);
		}

		private MailMessage CreateEmailMessageToSend()
		{
			var beltabexEmailAddress = new MailAddress(BeltaBexConfiguration.Default.MailServerSendAs);

			MailMessage message = new MailMessage();
			
			message.From = beltabexEmailAddress;
			message.IsBodyHtml = true;
			message.Priority = MailPriority.High;
			message.Sender = beltabexEmailAddress;

			// Recipients go in Bcc, so each one sees only the sender and not the rest of the
			// group.
			foreach (EmailAddress address in SelectedEmailAddressGroup.EmailAddresses) {
				message.Bcc.Add(new MailAddress(address.AddressString));
			}

			// An empty address group fails here, before anything is sent; okButton_Click catches
			// the exception and reports it.
			if (message.Bcc.Count == 0) {
				throw new InvalidOperationException("There are no recipients to receive the email.");
			}

			// The main window opens the stop window with the title "Stop an Emergency Alert".
			var subject = (IsSetToAll ? "Emergency Broadcast " : "Emergency Broadcast for " + BroadcastToUniqueID + " ") + (Title.StartsWith("Stop") ? "Stopped." : "Started.");

			// With IsSetToAll false, ID "A1" and a title starting with "Stop", the built subject
			// is "Emergency Broadcast for A1 Stopped."; a stored message with UseCustomSubject
			// uses its own subject instead. If neither message option is checked, the subject and
			// body stay unset.
			if (IsSendExistingMessageSelected) {
				message.Subject = SelectedEmailMessage.UseCustomSubject ? SelectedEmailMessage.CustomSubject : subject;
				message.Body = SelectedEmailMessage.MessageBody;
			} else if (IsSendCustomMessageSelected) {
				// The custom text supplies only the body. The subject is built from the broadcast
				// target and whether the window starts or stops it.
				message.Subject = subject;
				message.Body = CustomEmailMessage;
			}

			return message;
		}
	}
}
