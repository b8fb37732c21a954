// Stand-in for Telerik UI for WPF scheduling (RadScheduleView, its view definitions, appointments,
// time markers and slots): an ItemsControl that shows the appointments it is given, with the view
// definitions, time markers and special slots it holds.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    public class RadScheduleView : System.Windows.Controls.ItemsControl
    {
        public ObservableCollection<ViewDefinitionBase> ViewDefinitions { get; } = new ObservableCollection<ViewDefinitionBase>();

        // The appointments are the items the control shows.
        public IEnumerable AppointmentsSource
        {
            get { return ItemsSource; }
            set { ItemsSource = value; }
        }

        public IEnumerable TimeMarkersSource { get; set; }

        public IEnumerable SpecialSlotsSource { get; set; }

        private ViewDefinitionBase activeViewDefinition;
        private DateTime currentDate = DateTime.Today;

        // Raised when the shown view or date changes.
        public event EventHandler VisibleRangeChanged;

        public ViewDefinitionBase ActiveViewDefinition
        {
            get { return activeViewDefinition; }
            set { activeViewDefinition = value; VisibleRangeChanged?.Invoke(this, EventArgs.Empty); }
        }

        public DateTime CurrentDate
        {
            get { return currentDate; }
            set { currentDate = value; VisibleRangeChanged?.Invoke(this, EventArgs.Empty); }
        }

        // Brings the first shown appointment that overlaps the slot into view.
        public void ScrollIntoView(Slot slot)
        {
            foreach (object item in Items)
            {
                Appointment a = item as Appointment;
                if (a != null && a.Start < slot.End && a.End > slot.Start)
                {
                    (ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement)?.BringIntoView();
                    return;
                }
            }
        }
    }

    public abstract class ViewDefinitionBase : DependencyObject { }

    public class DayViewDefinition : ViewDefinitionBase { }

    public class WeekViewDefinition : ViewDefinitionBase { }

    public class MonthViewDefinition : ViewDefinitionBase { }

    public class TimelineViewDefinition : ViewDefinitionBase { }

    public abstract class ScheduleViewStyleSelector : System.Windows.Controls.StyleSelector
    {
        public abstract Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition);
    }
}

namespace Telerik.Windows.Controls.ScheduleView
{
    public class Appointment
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Subject { get; set; }
        public string Location { get; set; }
        public string Body { get; set; }
        public bool IsAllDayEvent { get; set; }
        public TimeMarker TimeMarker { get; set; }

        public override string ToString()
        {
            return Start + " - " + End + "  " + Subject;
        }
    }

    public class TimeMarker
    {
        public TimeMarker(string timeMarkerName, Brush timeMarkerBrush)
        {
            TimeMarkerName = timeMarkerName;
            TimeMarkerBrush = timeMarkerBrush;
        }

        public string TimeMarkerName { get; }
        public Brush TimeMarkerBrush { get; }
    }

    public class Slot
    {
        public Slot() { }

        public Slot(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool IsReadOnly { get; set; }
        public RecurrencePattern RecurrencePattern { get; set; }
    }

    [Flags]
    public enum RecurrenceDays
    {
        None = 0, Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64
    }

    public enum RecurrenceFrequency { None, Minutely, Hourly, Daily, Weekly, Monthly, Yearly }

    public class RecurrencePattern
    {
        public RecurrencePattern(int? dayOfMonth, RecurrenceDays daysOfWeekMask, RecurrenceFrequency frequency, int interval, int? monthOfYear, int? dayOrdinal)
        {
            DayOfMonth = dayOfMonth;
            DaysOfWeekMask = daysOfWeekMask;
            Frequency = frequency;
            Interval = interval;
            MonthOfYear = monthOfYear;
            DayOrdinal = dayOrdinal;
        }

        public int? DayOfMonth { get; }
        public RecurrenceDays DaysOfWeekMask { get; }
        public RecurrenceFrequency Frequency { get; }
        public int Interval { get; }
        public int? MonthOfYear { get; }
        public int? DayOrdinal { get; }
    }
}
