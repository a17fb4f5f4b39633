/*
 * Pairs a fixed status string with a bindable selection flag that raises a change notification for
 * IsSelected.
 */
namespace LanleDor.ArchiveViewer.UI
{
    public sealed class StatusOption : NotifyPropertyChangedBase
    {
        public StatusOption(string status)
        {
            this.status = status;
        }

        public string Status
        {
            get { return status; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Notifies only on a real change, so assigning the current value raises nothing.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private string status;
        private bool isSelected;
    }
}
