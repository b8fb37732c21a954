/*
 * Defines fifteen static WPF routed UI commands, three for each of five groups of people: a call,
 * a transfer and a supervised transfer. Every command takes its caption from a Resources label and
 * registers RelatedPeople as its owner type. All groups share the same three captions, so code
 * that must tell the groups apart has to compare the command instance or its Name, not its Text.
 */
using SydaTix.Properties;
using System.Windows.Input;

namespace SydaTix
{
	public class RELCommand
	{
        /// <summary>
        /// The constructor does nothing, because every command is a static field and none needs an
        /// instance.
        /// </summary>
        public RELCommand()
        {
        }

        // Commands for Mangers manual dialing.
        public static readonly RoutedUICommand manTransfer = new RoutedUICommand(Resources.lblTransferCall,
            "manTransfer", typeof(RelatedPeople));
        /// <summary>
        /// The second argument becomes the command's Name, and each name here is unique even where
        /// the caption repeats.
        /// </summary>
        public static readonly RoutedUICommand manSupTransfer = new RoutedUICommand(Resources.lblSupervisedTransferCall,
            "manSupTransfer", typeof(RelatedPeople));
        public static readonly RoutedUICommand manCall = new RoutedUICommand(Resources.lblCall,
            "manCall", typeof(RelatedPeople));

        // Commands for Secretaries manual dialing.
        public static readonly RoutedUICommand secTransfer = new RoutedUICommand(Resources.lblTransferCall,
            "secTransfer", typeof(RelatedPeople));
        /// <summary>
        /// The captions are read once, when the class is first used, so a later change of resource
        /// culture does not update them.
        /// </summary>
        public static readonly RoutedUICommand secSupTransfer = new RoutedUICommand(Resources.lblSupervisedTransferCall,
            "secSupTransfer", typeof(RelatedPeople));
        public static readonly RoutedUICommand secCall = new RoutedUICommand(Resources.lblCall,
            "secCall", typeof(RelatedPeople));
        
        // Commands for Managers-Assistants manual dialing.
        public static readonly RoutedUICommand assTransfer = new RoutedUICommand(Resources.lblTransferCall,
            "assTransfer", typeof(RelatedPeople));
        public static readonly RoutedUICommand assSupTransfer = new RoutedUICommand(Resources.lblSupervisedTransferCall,
            "assSupTransfer", typeof(RelatedPeople));
        public static readonly RoutedUICommand assCall = new RoutedUICommand(Resources.lblCall,
            "assCall", typeof(RelatedPeople));

        // Commands for Nurses manual dialing.
        public static readonly RoutedUICommand nurTransfer = new RoutedUICommand(Resources.lblTransferCall,
            "nurTransfer", typeof(RelatedPeople));
        public static readonly RoutedUICommand nurSupTransfer = new RoutedUICommand(Resources.lblSupervisedTransferCall,
            "nurSupTransfer", typeof(RelatedPeople));
        public static readonly RoutedUICommand nurCall = new RoutedUICommand(Resources.lblCall,
            "nurCall", typeof(RelatedPeople));

        // Commands for Doctors manual dialing.
        public static readonly RoutedUICommand docTransfer = new RoutedUICommand(Resources.lblTransferCall,
            "docTransfer", typeof(RelatedPeople));
        public static readonly RoutedUICommand docSupTransfer = new RoutedUICommand(Resources.lblSupervisedTransferCall,
            "docSupTransfer", typeof(RelatedPeople));
        /// <summary>
        /// A new group follows the same pattern: three fields with these labels, RelatedPeople as
        /// owner type, and a new name prefix.
        /// </summary>
        public static readonly RoutedUICommand docCall = new RoutedUICommand(Resources.lblCall,
            "docCall", typeof(RelatedPeople));
    }
}
