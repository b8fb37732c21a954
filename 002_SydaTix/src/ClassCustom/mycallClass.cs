/*
 * Exposes an observable list of mycallData records and tracks which one is selected, for data
 * binding. The list is created empty with the instance. The selection setter is the only member
 * here that raises a change notification, via NotifyPropertyChanged inherited from
 * ViewModelEntity.
 */
namespace SydaTix.ClassCustom
{
    using System.Collections.ObjectModel;

    public class mycallClass : ViewModelEntity
    {
        protected mycallData selectedMYCALL;

        protected System.Collections.ObjectModel.ObservableCollection<mycallData> mycallObjects = new System.Collections.ObjectModel.ObservableCollection<mycallData>();

        public mycallClass()
        {

        }

        /// <summary>
        /// Setting this swaps the backing list without any property-change notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<mycallData> MyCallObjects
        {
            get
            {
                return this.mycallObjects;
            }
            set
            {
                this.mycallObjects = value;
            }
        }

        public mycallData SelectedMYCALL
        {
            get
            {
                return selectedMYCALL;
            }
            set
            {
                // The notification is sent only when the selection differs under != from the
                // current one.
                if (this.selectedMYCALL != value)
                {
                    this.selectedMYCALL = value;
                    this.NotifyPropertyChanged("SelectedMYCALL");
                }
            }
        }
    }
}
