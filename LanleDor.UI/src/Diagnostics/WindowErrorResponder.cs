using System.Windows;
using LanleDor.Core;
using LanleDor.Diagnostics;

namespace LanleDor.UI.Diagnostics
{
    /// <summary>
    /// Tells the user of an error in a message box. When the error allows options, the user
    /// chooses: Yes tries to reset the device, No ignores the error, Cancel terminates.
    /// </summary>
    public class WindowErrorResponder : IErrorResponder
    {
        public void Respond(ErrorEventArgs e, ErrorResolutionContext context, UserDamageLevel damageLevel)
        {
            string message = e.Exception.Message;
            MessageBoxImage image = damageLevel == UserDamageLevel.Blocker ? MessageBoxImage.Error : MessageBoxImage.Warning;

            if (!e.AllowOptions)
            {
                MessageBox.Show(message, "Error", MessageBoxButton.OK, image);
                e.Action = ErrorResponse.Ignore;
                return;
            }

            MessageBoxResult result = MessageBox.Show(
                message + "\n\nYes: try to reset the connection.\nNo: ignore the error.\nCancel: stop.",
                "Error", MessageBoxButton.YesNoCancel, image);

            e.Action = result == MessageBoxResult.Yes ? ErrorResponse.TryResetDevice
                : result == MessageBoxResult.No ? ErrorResponse.Ignore
                : ErrorResponse.Terminate;
        }
    }
}
