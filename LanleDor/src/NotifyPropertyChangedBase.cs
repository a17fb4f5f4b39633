using System.ComponentModel;

namespace LanleDor
{
    /// <summary>
    /// Raises <see cref="PropertyChanged"/> for the properties of its subclasses. It has no state
    /// of its own, so subclasses stay serializable as XML.
    /// </summary>
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
