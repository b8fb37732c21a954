/*
 * Holds a list of loData items and the one currently selected, for binding to a view. The list
 * starts empty when the object is built. Only a change of selection is announced, through the
 * inherited NotifyPropertyChanged.
 */
namespace SydaTix.ClassCustom
{
    using System.Collections.ObjectModel;
    public class loClass : ViewModelEntity
    {
        protected loData selectedLO;

        protected System.Collections.ObjectModel.ObservableCollection<loData> lObjects = new System.Collections.ObjectModel.ObservableCollection<loData>();

        public loClass()
        {

        }

        /// <summary>
        /// Assigning a new collection here raises no property-change notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<loData> LObjects
        {
            get
            {
                return this.lObjects;
            }
            set
            {
                this.lObjects = value;
            }
        }
        public loData SelectedLO
        {
            get
            {
                return this.selectedLO;
            }
            set
            {
                // Assigning the value already held is skipped, so no repeated notification fires.
                if (this.selectedLO != value)
                {
                    this.selectedLO = value;
                    this.NotifyPropertyChanged("SelectedLO");
                }
            }
        }
    }
}
