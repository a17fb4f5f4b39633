/*
 * Creates a new email message. The window binds to a fresh EmailMessage, validates the entry by
 * reading the text boxes directly, then inserts the bound object through the repository. Setting
 * DialogResult to true then closes the window. A failed check or an exception keeps the window
 * open. The caller reads Message afterwards to select the new entry by name.
 */
using System;
using System.Windows;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class InsertEmailMessageWindow : Window
	{
		#region Constructor

		public InsertEmailMessageWindow()
		{
			InitializeComponent();
			// Created before DataContext is set, so the bindings write into this instance.
			this.Message = new EmailMessage();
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
					CreateMessage();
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
			if (string.IsNullOrEmpty(messageNameTextBox.Text))
			{
				LanleDor.UI.WindowExtensions.DisplayInputError(this, "A message name must be supplied.");
				return false;
			}

			EmailMessageRepository repository = new EmailMessageRepository();
			// A non-null lookup means the name is taken; for example, entering an existing name
			// stops the insert here.
			if (repository.GetMessage(messageNameTextBox.Text) != null)
			{
				LanleDor.UI.WindowExtensions.DisplayInputError(this, "A message with the supplied name already exists.");
				return false;
			}

			// IsChecked is nullable, and null counts as unchecked; a subject is required only when
			// the box is checked.
			if (useCustomSubjectCheckBox.IsChecked ?? false)
			{
				if (string.IsNullOrEmpty(subjectTextBox.Text))
				{
					LanleDor.UI.WindowExtensions.DisplayInputError(this, "A subject must be supplied.");
					return false;
				}
			}

			// IsNullOrEmpty lets a whitespace-only body pass.
			if (string.IsNullOrEmpty(messageBodyTextBox.Text))
			{
				LanleDor.UI.WindowExtensions.DisplayInputError(this, "A message body must be supplied.");
				return false;
			}

			return true;
		}

		private void CreateMessage()
		{
			EmailMessageRepository repository = new EmailMessageRepository();
			repository.InsertMessage(this.Message);
		}

		#endregion

		#region Bound Properties

		public EmailMessage Message
		{
			get;
			private set;
		}

		#endregion
	}
}
