/*
 * Schedule view style selector that gives every slot the one style stored in NonworkingHourStyle.
 */
using Telerik.Windows.Controls;
using System.Windows;

namespace SydaTix
{
    public class SpecialSlotStyleSelector : ScheduleViewStyleSelector
    {
        private Style _nonworkingHourStyle;
        
        public Style NonworkingHourStyle
        {
            get
            {
                return this._nonworkingHourStyle;
            }
            set
            {
                this._nonworkingHourStyle = value;
            }
        }

        /// <summary>
        /// Ignores the item, the container and the active view, so all slots get the same style.
        /// Returns null until NonworkingHourStyle is set.
        /// </summary>
        public override  Style SelectStyle(object item, DependencyObject container,  ViewDefinitionBase activeViewDefinition)
        {
            return this.NonworkingHourStyle;
        }
    }
}
