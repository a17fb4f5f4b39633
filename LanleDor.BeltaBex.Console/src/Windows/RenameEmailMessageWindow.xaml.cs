/*
 * Renames the message MessageName to the text typed in newNameTextBox. A RepositoryException is
 * shown as an input error and keeps the dialog open so the user can retry. Any other exception
 * goes to error reporting. NewMessageName reads the text box live, which lets the caller select
 * the renamed entry after the dialog closes.
 */
using System;
using System.Windows;
using LanleDor.BeltaBex.DAL;
using LanleDor.BeltaBex.DAL.Repositories;
using LanleDor.UI;
using LanleDor.Diagnostics;

namespace LanleDor.BeltaBex.Console.Windows
{
	public partial class RenameEmailMessageWindow : Window
	{
		#region Constructor

		public RenameEmailMessageWindow(string messageName)
		{
			InitializeComponent();
			this.MessageName = messageName;
			this.DataContext = this;
		}

		#endregion

		#region Event Handlers

		private void okButton_Click(object sender, RoutedEventArgs e)
		{
			if (IsValid())
			{
				try
				{
					RenameMessage();
					this.DialogResult = true;
				}
				catch (RepositoryException exc)
				{
					LanleDor.UI.WindowExtensions.DisplayInputError(this, exc.Message);
				}
				catch (Exception exc)
				{
					ErrorReporting.GetResponse(exc, false, true, ErrorResolutionContext.Other, UserDamageLevel.Normal);
				}
			}
		}

		#endregion

		#region Event Action Methods

		private void RenameMessage()
		{
			EmailMessageRepository repository = new EmailMessageRepository();

			repository.RenameMessage(this.MessageName, this.newNameTextBox.Text);
		}

		private bool IsValid()
		{
			// Only emptiness is checked here; an unchanged or duplicate name is left for the
			// repository to reject.
			if (string.IsNullOrEmpty(this.newNameTextBox.Text))
			{
				LanleDor.UI.WindowExtensions.DisplayInputError(this, "A new name for the message must be supplied.");
				return false;
			}

			return true;
		}

		#endregion

		#region Bound Properties

		public string MessageName
		{
			get;
			private set;
		}

		public string NewMessageName
		{
			get
			{
				return this.newNameTextBox.Text;
			}
		}

		#endregion
	}
}
