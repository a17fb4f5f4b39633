/*
 * Edits an existing message. The message is loaded by name on the first read of Message, which the
 * XAML bindings trigger, and the same instance is written back with UpdateMessage after
 * validation. The name is fixed here, so validation checks only the subject and body text boxes. A
 * successful update sets DialogResult to true, and any exception keeps the dialog open.
 */
using System;
using System.Windows;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class UpdateEmailMessageWindow : Window
	{
		/// <summary>
		/// Cache for Message; it holds the instance the bindings edit.
		/// </summary>
		private EmailMessage message;

		#region Constructor

		public UpdateEmailMessageWindow(string messageName)
		{
			InitializeComponent();
			this.MessageName = messageName;
			this.DataContext = this;
		}

		#endregion

		#region Event Handlers

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (IsValid())
				{
					UpdateMessage();
					this.DialogResult = true;
				}
			}
			catch (Exception exc)
			{
				ErrorReporting.GetResponse(exc, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
			}
		}

		#endregion

		#region Event Action Methods

		private bool IsValid()
		{
			// IsChecked is nullable, and null counts as unchecked, so a subject is required only
			// when the box is checked.
			if (useCustomSubjectCheckBox.IsChecked ?? false)
			{
				if (string.IsNullOrEmpty(subjectTextBox.Text))
				{
					LanleDor.UI.WindowExtensions.DisplayInputError(this, "A subject must be supplied.");
					return false;
				}
			}

			if (string.IsNullOrEmpty(messageBodyTextBox.Text))
			{
				LanleDor.UI.WindowExtensions.DisplayInputError(this, "A message body must be supplied.");
				return false;
			}

			return true;
		}

		private void UpdateMessage()
		{
			EmailMessageRepository repository = new EmailMessageRepository();
			// Saves the lazily loaded instance, which already carries the edits made through the
			// bindings.
			repository.UpdateMessage(this.Message);
		}

		#endregion

		#region Bound Properties

		public string MessageName
		{
			get;
			private set;
		}

		public EmailMessage Message
		{
			get
			{
				// Loaded once; if the lookup returns null, the next read repeats it.
				if (this.message == null)
				{
					EmailMessageRepository repository = new EmailMessageRepository();
					this.message = repository.GetMessage(this.MessageName);
				}

				return this.message;
			}
		}

		#endregion
	}
}
