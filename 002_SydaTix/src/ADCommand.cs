/*
 * Declares twelve routed UI commands for the ADPhonebook view, in four groups (ext, mob, pri,
 * home). Each group has a transfer, a supervised transfer and a call command. The class holds no
 * execution logic. Whatever carries out these commands binds to these static instances through
 * command bindings, and the routed event system routes each invocation to that handler.
 */
using System.Windows;
using System.Windows.Input;

namespace SydaTix
{
    // A command object that handles ADPhonebook operations
    public class ADCommand
    {
       /// <summary>
       /// Each command takes its display text from the localized resources and is owned by
       /// ADPhonebook. The second argument is the command's name and must be unique within the
       /// owner, so each group prefixes it with its own group name.
       /// </summary>
       public static readonly RoutedUICommand extTransfer = new RoutedUICommand(SydaTix.Properties.Resources.lblTransferCall, "extTransfer", typeof(ADPhonebook));
       public static readonly RoutedUICommand extSupTransfer = new RoutedUICommand(SydaTix.Properties.Resources.lblSupervisedTransferCall, "extSupTransfer", typeof(ADPhonebook));
       public static readonly RoutedUICommand extCall = new RoutedUICommand(SydaTix.Properties.Resources.lblCall, "extCall", typeof(ADPhonebook));

       /// <summary>
       /// The same three captions repeat per group, so a menu tells groups apart only by placement.
       /// Code must tell them apart by the instance, for example mobCall versus extCall.
       /// </summary>
       public static readonly RoutedUICommand mobTransfer = new RoutedUICommand(SydaTix.Properties.Resources.lblTransferCall, "mobTransfer", typeof(ADPhonebook));
       public static readonly RoutedUICommand mobSupTransfer = new RoutedUICommand(SydaTix.Properties.Resources.lblSupervisedTransferCall, "mobSupTransfer", typeof(ADPhonebook));
       public static readonly RoutedUICommand mobCall = new RoutedUICommand(SydaTix.Properties.Resources.lblCall, "mobCall", typeof(ADPhonebook));

       public static readonly RoutedUICommand priTransfer = new RoutedUICommand(SydaTix.Properties.Resources.lblTransferCall, "priTransfer", typeof(ADPhonebook));
       public static readonly RoutedUICommand priSupTransfer = new RoutedUICommand(SydaTix.Properties.Resources.lblSupervisedTransferCall, "priSupTransfer", typeof(ADPhonebook));
       public static readonly RoutedUICommand priCall = new RoutedUICommand(SydaTix.Properties.Resources.lblCall, "priCall", typeof(ADPhonebook));

       public static readonly RoutedUICommand homeTransfer = new RoutedUICommand(SydaTix.Properties.Resources.lblTransferCall, "homeTransfer", typeof(ADPhonebook));
       public static readonly RoutedUICommand homeSupTransfer = new RoutedUICommand(SydaTix.Properties.Resources.lblSupervisedTransferCall, "homeSupTransfer", typeof(ADPhonebook));
       public static readonly RoutedUICommand homeCall = new RoutedUICommand(SydaTix.Properties.Resources.lblCall, "homeCall", typeof(ADPhonebook));
    }
}
