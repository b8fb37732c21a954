/*
 * Keeps chatData entries in an observable list alongside the entry currently chosen, so a view can
 * bind to both. The list exists from construction. Only SelectedCHAT reports its changes, through
 * NotifyPropertyChanged from ViewModelEntity.
 */
namespace SydaTix.ClassCustom
{
    using System.Collections.ObjectModel;

    public class chatClass : ViewModelEntity
    {
        protected chatData selectedCHAT;

        protected System.Collections.ObjectModel.ObservableCollection<chatData> chatObjects = new System.Collections.ObjectModel.ObservableCollection<chatData>();

        public chatClass()
        {

        }

        /// <summary>
        /// The setter replaces the field directly and raises no notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<chatData> ChatObjects
        {
            get
            {
                return this.chatObjects;
            }
            set
            {
                this.chatObjects = value;
            }
        }

        public chatData SelectedCHAT
        {
            get
            {
                return this.selectedCHAT;
            }
            set
            {
                // Nothing is raised when the new value compares equal under != to the current one.
                if (this.selectedCHAT != value)
                {
                    this.selectedCHAT = value;
                    this.NotifyPropertyChanged("SelectedCHAT");
                }
            }
        }
    }
}
