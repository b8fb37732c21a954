/*
 * Base for view models that raises PropertyChanged with the given property name, so bound views
 * refresh when a subclass reports a change.
 */
using System.ComponentModel;

namespace SydaTix.ClassCustom
{
    public class ViewModelEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void NotifyPropertyChanged(string propertyName)
        {
            // Any exception thrown by a handler is swallowed here, so the caller continues and the
            // remaining handlers are not called.
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch { }
        }

    }

}
