using System;
using System.Windows.Input;

namespace LanleDor.UI.Input
{
    /// <summary>
    /// A command that is always enabled and runs an action.
    /// </summary>
    public class ActionCommand : ICommand
    {
        private readonly Action execute;

        public ActionCommand(Action execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            this.execute();
        }
    }
}
