/*
 * Declares shared routed UI commands for call handling, messaging, paging, forwarding, parking and
 * extension actions. The commands hold no handlers themselves. An element supplies Execute and
 * CanExecute by registering a CommandBinding for a command, and invoking the command routes
 * through the element tree until such a binding is found.
 */
using System.Windows.Input;
using SydaTix.Properties;


namespace SydaTix
{
    public class SCustCommand
    {
      
        /// <summary>
        /// Each field passes a display label from Resources, a command name and typeof(Sticky) as
        /// owner. The label is read once, when this class is first used, so a later change of UI
        /// culture does not relabel the command.
        /// </summary>
        public static readonly RoutedUICommand MakeCall = new RoutedUICommand(Resources.lblCall, "Call", typeof(Sticky));
        public static readonly RoutedUICommand TransferCall=new RoutedUICommand(Resources.lblTransferCall,"TransferCall", typeof(Sticky) ); 
        public static readonly RoutedUICommand SupTransferCall=new RoutedUICommand(Resources.lblSupervisedTransferCall,"SupTransferCall", typeof(Sticky) );
        public static readonly RoutedUICommand VMTransferCall = new RoutedUICommand(Resources.lblVMTransferCall, "VMTransferCall", typeof(Sticky));
        public static readonly RoutedUICommand MessageToPhone=new RoutedUICommand(Resources.lblMessageToPhone,"MessageToPhone", typeof(Sticky) );
        public static readonly RoutedUICommand PageToPhone=new RoutedUICommand(Resources.lblPageToPhone,"PageToPhone", typeof(Sticky) );
        public static readonly RoutedUICommand RedirectCall=new RoutedUICommand(Resources.lblRedirectCall,"RedirectCall", typeof(Sticky) );
        public static readonly RoutedUICommand ChatExt = new RoutedUICommand(Resources.lblChatWith, "ChatExt", typeof(Sticky));
        public static readonly RoutedUICommand ADTransfer = new RoutedUICommand(Resources.lblAdTransfer, "ADTransfer", typeof(Sticky));
        public static readonly RoutedUICommand PhoneFWD = new RoutedUICommand(Resources.lblForwardthePhone, "PhoneFWD", typeof(Sticky));
        public static readonly RoutedUICommand ExtProp = new RoutedUICommand(Resources.lblExtProp, "ExtProp", typeof(Sticky));
        public static readonly RoutedUICommand EditExtNotes = new RoutedUICommand(Resources.lblEditNotes, "EditExtNotes", typeof(Sticky));
        public static readonly RoutedUICommand ConferenceCall = new RoutedUICommand(Resources.lblAddAsConference, "ConferenceCall", typeof(Sticky));
        public static readonly RoutedUICommand EmailExt = new RoutedUICommand(Resources.lblSendEmail, "EmailExt", typeof(Sticky));
        /// <summary>
        /// A new command here needs a matching resource string and a CommandBinding in the element
        /// that handles it. Without a binding, CanExecute stays false and controls bound to the
        /// command appear disabled.
        /// </summary>
        public static readonly RoutedUICommand ParkFor = new RoutedUICommand(Resources.lblParkFor, "ParkFor", typeof(Sticky));
    }
}
