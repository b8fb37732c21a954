/*
 * Declares the routed commands for the GlobalAB address-book view as shared static instances. Each
 * one takes its display text from the localized Properties.Resources, its name from a fixed
 * string, and GlobalAB as its owner type.
 */
using System.Windows.Input;

namespace SydaTix
{
    /// <summary>
    /// A holder of static fields only; the instances are created once when the class is first used
    /// and then shared by every reference.
    /// </summary>
    public class GlobalABCommand
    {
        /// <summary>
        /// The call, transfer and SupTransfer groups each have four variants, one per number kind:
        /// primary, IP phone, mobile and home.
        /// </summary>
        public static readonly RoutedUICommand CallGlobalPrimary = new RoutedUICommand(Properties.Resources.lblCallPrimary, "CallGlobalPrimary", typeof(GlobalAB));
        public static readonly RoutedUICommand CallGlobalIPPhone = new RoutedUICommand(Properties.Resources.lblCallIPPhone, "CallGlobalIPPhone", typeof(GlobalAB));
        public static readonly RoutedUICommand CallGlobalMobile = new RoutedUICommand(Properties.Resources.lblCallMobile, "CallGlobalMobile", typeof(GlobalAB));
        public static readonly RoutedUICommand CallGlobalHome = new RoutedUICommand(Properties.Resources.lblCallHome, "CallGlobalHome", typeof(GlobalAB));
        /// <summary>
        /// Transfer variants follow the same four number kinds as the call commands, with labels
        /// from the lblTransfer resources.
        /// </summary>
        public static readonly RoutedUICommand TransferCallGlobalPrimary = new RoutedUICommand(Properties.Resources.lblTransferPrimary, "TransferCallGlobalPrimary", typeof(GlobalAB));
        public static readonly RoutedUICommand TransferCallGlobalIPPhone = new RoutedUICommand(Properties.Resources.lblTransferIPPhone, "TransferCallGlobalIPPhone", typeof(GlobalAB));
        public static readonly RoutedUICommand TransferCallGlobalMobile = new RoutedUICommand(Properties.Resources.lblTransferMobile, "TransferCallGlobalMobile", typeof(GlobalAB));
        public static readonly RoutedUICommand TransferCallGlobalHome = new RoutedUICommand(Properties.Resources.lblTransferHome, "TransferCallGlobalHome", typeof(GlobalAB));
        /// <summary>
        /// SupTransfer variants repeat the same four number kinds, with labels from the
        /// lblSupTransfer resources.
        /// </summary>
        public static readonly RoutedUICommand SupTransferCallGlobalPrimary = new RoutedUICommand(Properties.Resources.lblSupTransferPrimary, "SupTransferCallGlobalPrimary", typeof(GlobalAB));
        public static readonly RoutedUICommand SupTransferCallGlobalIPPhone = new RoutedUICommand(Properties.Resources.lblSupTransferIPPhone, "SupTransferCallGlobalIPPhone", typeof(GlobalAB));
        public static readonly RoutedUICommand SupTransferCallGlobalMobile = new RoutedUICommand(Properties.Resources.lblSupTransferMobile, "SupTransferCallGlobalMobile", typeof(GlobalAB));
        public static readonly RoutedUICommand SupTransferCallGlobalHome = new RoutedUICommand(Properties.Resources.lblSupTransferHome, "SupTransferCallGlobalHome", typeof(GlobalAB));
        /// <summary>
        /// Two email commands, one for the primary address and one for the secondary address.
        /// </summary>
        public static readonly RoutedUICommand EmailGlobalPrimary = new RoutedUICommand(Properties.Resources.lblSendEmailPrimary, "EmailGlobalPrimary", typeof(GlobalAB));
        public static readonly RoutedUICommand EmailGlobalSecondary = new RoutedUICommand(Properties.Resources.lblSendEmailSecondary, "EmailGlobalSecondary", typeof(GlobalAB));
        /// <summary>
        /// Record-level commands: delete, the two picture uploads keyed by CID or by name, new
        /// record, view/edit, and adding as a conference.
        /// </summary>
        public static readonly RoutedUICommand DeleteGlobal = new RoutedUICommand(Properties.Resources.lblDelete, "DeleteGlobal", typeof(GlobalAB));
        public static readonly RoutedUICommand SetPictureCIDGlobal = new RoutedUICommand(Properties.Resources.lblImageUploadCID, "SetPictureCIDGlobal", typeof(GlobalAB));
        public static readonly RoutedUICommand SetPictureNameGlobal = new RoutedUICommand(Properties.Resources.lblImageUploadName, "SetPictureNameGlobal", typeof(GlobalAB));
        public static readonly RoutedUICommand NewGlobal = new RoutedUICommand(Properties.Resources.lblNewRecord, "NewGlobal", typeof(GlobalAB));
        public static readonly RoutedUICommand EditGlobal = new RoutedUICommand(Properties.Resources.lblViewEdit, "EditGlobal", typeof(GlobalAB));
        public static readonly RoutedUICommand ConferenceGlobal = new RoutedUICommand(Properties.Resources.lblAddAsConference, "ConferenceGlobal", typeof(GlobalAB));
    }
}
