/*
 * Pairs an observable list of extData with the item currently picked from it, for a bound view.
 * The list is empty until items are added. Only a change of SelectedEXT is announced, by calling
 * the base class's NotifyPropertyChanged.
 */
namespace SydaTix.ClassCustom
{
    using System.Collections.ObjectModel;

    public class extClass : ViewModelEntity
    {
        protected extData selectedEXT;

        protected System.Collections.ObjectModel.ObservableCollection<extData> extObjects = new System.Collections.ObjectModel.ObservableCollection<extData>();

        public extClass()
        {

        }

        /// <summary>
        /// Replacing the whole collection here sends no change notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<extData> ExtObjects
        {
            get
            {
                return this.extObjects;
            }
            set
            {
                this.extObjects = value;
            }
        }

        public extData SelectedEXT
        {
            get
            {
                return this.selectedEXT;
            }
            set
            {
                // If the incoming value is the same as the stored one, the field and listeners are
                // left untouched.
                if (this.selectedEXT != value)
                {
                    this.selectedEXT = value;
                    this.NotifyPropertyChanged("SelectedEXT");
                }
            }
        }
    }
}
