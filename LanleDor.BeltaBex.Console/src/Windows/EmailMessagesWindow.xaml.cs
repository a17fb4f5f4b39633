/*
 * Lists stored email messages and dispatches new, edit, rename, delete and view-dependency actions
 * on the selected one. EmailMessages queries the repository on every read, so after a successful
 * action the window raises PropertyChanged for it. Bindings then re-fetch the list, and the
 * affected message is reselected by name through SelectedValue. A delete that is blocked by
 * dependencies surfaces as EmailOptionDependencyException. The window then offers to open the
 * dependency view for that message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LanleDor.Diagnostics;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Model;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class EmailMessagesWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Raised only for EmailMessages, to make bindings reload the list.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#region Constructor

		public EmailMessagesWindow()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		#endregion

		#region Event Handlers

		private void newButton_Click(object sender, RoutedEventArgs e)
		{
			CreateNewEmailMessage();
		}

		private void editButton_Click(object sender, RoutedEventArgs e)
		{
			EditSelectedEmailMessage();
		}

		private void deleteButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DeleteSelectedEmailMessage();
			}
			catch (EmailOptionDependencyException)
			{
				DisplayEmailMessageDeleteDependencyViolation();
			}
			catch (Exception exc)
			{
				ErrorReporting.GetResponse(exc, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
			}
		}

		private void renameButton_Click(object sender, RoutedEventArgs e)
		{
			RenameSelectedEmailMessage();
		}

		private void viewDependenciesButton_Click(object sender, RoutedEventArgs e)
		{
			ViewDependenciesForSelectedEmailMessage();
		}

		#endregion

		#region Event Action Methods

		private void CreateNewEmailMessage()
		{
			InsertEmailMessageWindow win;

			win = new InsertEmailMessageWindow();
			if (win.ShowModal())
			{
				OnPropertyChanged(new PropertyChangedEventArgs("EmailMessages"));
				// Assigned after the reload so the new entry is already in the rebound list.
				messageListBox.SelectedValue = win.Message.MessageName;
			}
		}

		private void EditSelectedEmailMessage()
		{
			string messageName;
			UpdateEmailMessageWindow win;

			if (messageListBox.IsItemSelected())
			{
				// The selected value is a string, the message name, which every repository call
				// here uses as its key.
				messageName = (string)messageListBox.SelectedValue;

				win = new UpdateEmailMessageWindow(messageName);
				if (win.ShowModal())
				{
					OnPropertyChanged(new PropertyChangedEventArgs("EmailMessages"));
					messageListBox.SelectedValue = win.MessageName;
				}
			}
		}

		private void DeleteSelectedEmailMessage()
		{
			string messageName;
			EmailMessageRepository messageRepository;

			// The && short-circuits, so the confirmation box appears only when an item is
			// selected.
			if (messageListBox.IsItemSelected() &&
				MessageBox.Show("Are you sure you wish to delete this message? This action cannot be undone.",
				                "Delete Group", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
			{
				messageName = (string)messageListBox.SelectedValue;
				messageRepository = new EmailMessageRepository();
				messageRepository.DeleteMessage(messageName);

				OnPropertyChanged(new PropertyChangedEventArgs("EmailMessages"));
				// Moves the selection to the first remaining message; with an empty list nothing
				// becomes current.
				messageListBox.Items.MoveCurrentToFirst();
			}
		}

		private void RenameSelectedEmailMessage()
		{
			string renameFrom;
			RenameEmailMessageWindow win;

			if (messageListBox.IsItemSelected())
			{
				renameFrom = (string)messageListBox.SelectedValue;

				win = new RenameEmailMessageWindow(renameFrom);
				if (win.ShowModal())
				{
					OnPropertyChanged(new PropertyChangedEventArgs("EmailMessages"));
					messageListBox.SelectedValue = win.NewMessageName;
				}
			}
		}

		private void ViewDependenciesForSelectedEmailMessage()
		{
			string messageName;
			EmailMessageDependenciesWindow win;

			if (messageListBox.IsItemSelected())
			{
				messageName = (string)messageListBox.SelectedValue;

				win = new EmailMessageDependenciesWindow(messageName);

				// The result is ignored and nothing is reloaded afterwards.
				win.ShowDialog();
			}
		}

		private void DisplayEmailMessageDeleteDependencyViolation()
		{
			string msg = "The message has dependencies and cannot be deleted. Please alter the dependent sensors/email sensor groups before deleting. Would you like to view the dependencies for this message?";
			string title = "Cannot Delete Message";

			if (MessageBox.Show(msg, title, MessageBoxButton.YesNo, MessageBoxImage.Hand) == MessageBoxResult.Yes)
			{
				// The failed delete left the selection unchanged, so this shows the dependencies
				// of the message the user tried to delete.
				ViewDependenciesForSelectedEmailMessage();
			}
		}

		#endregion

		#region Helpers

		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// Null when nothing is subscribed.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, e);
			}
		}

		#endregion

		#region Bound Properties

		public List<EmailMessage> EmailMessages
		{
			get
			{
				// A new repository and list are made on every read, so each PropertyChanged
				// refetches everything.
				EmailMessageRepository repository = new EmailMessageRepository();
				return repository.GetMessages();
			}
		}

		#endregion
	}
}
