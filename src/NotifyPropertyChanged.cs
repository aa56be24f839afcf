namespace Discover
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The notify property changed class
    /// </summary>
    public class NotifyPropertyChanged : INotifyPropertyChanged
    {
        /// <summary>
        ///  Provides implementation of INotifyPropertyChanged interface</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event for the given property
        /// </summary>
        /// <param name="propertyName">
        /// The property Name
        /// </param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot leave a null delegate to invoke.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
