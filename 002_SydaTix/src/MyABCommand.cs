/*
 * Declares shared routed commands for the address-book actions: calling, plain and supervised
 * transfer, e-mail, deleting a record or category, picture upload by caller ID or name, new and
 * edit record, and adding to a conference. Each is a static readonly instance, so every binding or
 * invocation refers to the same object.
 */
using System.Windows.Input;
using TT;
using SydaTix.Properties;

namespace SydaTix
{
    public class MyABCommand
    {
        /// <summary>
        /// The arguments are the localized label from Resources shown as the command text, the
        /// command name, and MyAB as owner type; each command has its own distinct name.
        /// </summary>
        public static readonly RoutedUICommand MakeCallMYAB = new RoutedUICommand(Resources.lblCall, "CallMYAB", typeof(MyAB));
        public static readonly RoutedUICommand TransferCallMYAB = new RoutedUICommand(Resources.lblTransferCall, "TransferCallMYAB", typeof(MyAB));
        public static readonly RoutedUICommand SupTransferCallMYAB = new RoutedUICommand(Resources.lblSupervisedTransferCall, "SupTransferCallMYAB", typeof(MyAB));
        public static readonly RoutedUICommand EmailMYAB = new RoutedUICommand(Resources.lblSendEmail, "EmailMYAB", typeof(MyAB));
        public static readonly RoutedUICommand DeleteMYAB = new RoutedUICommand(Resources.lblDelete, "DeleteMYAB", typeof(MyAB));
        public static readonly RoutedUICommand DeleteCatMYAB = new RoutedUICommand(Resources.lblDeleteCat, "DeleteCatMYAB", typeof(MyAB));
        public static readonly RoutedUICommand SetPictureCIDMYAB = new RoutedUICommand(Resources.lblImageUploadCID, "SetPictureCIDMYAB", typeof(MyAB));
        public static readonly RoutedUICommand SetPictureNameMYAB = new RoutedUICommand(Resources.lblImageUploadName, "SetPictureNameMYAB", typeof(MyAB));
        public static readonly RoutedUICommand NewMYAB = new RoutedUICommand(Resources.lblNewRecord, "NewMYAB", typeof(MyAB));
        public static readonly RoutedUICommand EditMYAB = new RoutedUICommand(Resources.lblEditRecord, "EditMYAB", typeof(MyAB));
        public static readonly RoutedUICommand ConferenceMYAB = new RoutedUICommand(Resources.lblAddAsConference, "ConferenceMYAB", typeof(MyAB));
    }
}
