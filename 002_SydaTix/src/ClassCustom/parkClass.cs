/*
 * Keeps an observable list of parkData entries together with the entry currently selected, for
 * binding to a view. The list is empty when the object is made. Only SelectedPARK reports changes,
 * through the inherited NotifyPropertyChanged.
 */
namespace SydaTix.ClassCustom
{
    using System.Collections.ObjectModel;

    public class parkClass : ViewModelEntity
    {
        protected parkData selectedPARK;

        protected System.Collections.ObjectModel.ObservableCollection<parkData> parkObjects = new System.Collections.ObjectModel.ObservableCollection<parkData>();

        public parkClass()
        {

        }

        /// <summary>
        /// Assigning a different list here raises no change notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<parkData> ParkObjects
        {
            get
            {
                return this.parkObjects;
            }
            set
            {
                this.parkObjects = value;
            }
        }

        public parkData SelectedPARK
        {
            get
            {
                return this.selectedPARK;
            }
            set
            {
                // Reassigning the current entry is skipped, so listeners hear only real changes.
                if (this.selectedPARK != value)
                {
                    this.selectedPARK = value;
                    this.NotifyPropertyChanged("SelectedPARK");
                }
            }
        }
    }
}
