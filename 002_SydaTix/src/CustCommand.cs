/*
 * Declares a static catalog of WPF routed UI commands, grouped into regions, each built with an
 * empty text, a name string and this class as owner type. The commands hold no behavior: what one
 * does comes from the command bindings that handle it. Bindings match commands by object
 * reference, so each field is a distinct command even where two fields share a name string. Only
 * the Settings command gets a key gesture, taken from the static collection declared above it, so
 * that collection has to be initialized first.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace SydaTix
{
    //commands

    public class CustCommand
    {
        #region InputGestures

        /// <summary>
        /// Holds the single gesture Alt+F4, which is passed to Settings below. Static field
        /// initializers run in declaration order, so this field must stay above Settings; if it
        /// were moved below, Settings would be built while this field was still null. The field is
        /// public and not readonly, but assigning a new collection to it later does not change the
        /// reference a command already received at construction.
        /// </summary>
        public static InputGestureCollection ainput = new InputGestureCollection(new List<InputGesture> { new KeyGesture(Key.F4, ModifierKeys.Alt) });

        #endregion

        #region Global

        /// <summary>
        /// The only command given an input gesture, so Alt+F4 is associated with Settings; every
        /// other command in the class starts with no gestures and is raised by a bound control or
        /// by code.
        /// </summary>
        public static readonly RoutedUICommand Settings = new RoutedUICommand("","Settings", typeof(CustCommand),ainput);
        /// <summary>
        /// In this region every name string equals its field name, but later regions reuse some of
        /// these names, so a name alone does not identify one command.
        /// </summary>
        public static readonly RoutedUICommand AnswerCall = new RoutedUICommand("","AnswerCall", typeof(CustCommand));
        public static readonly RoutedUICommand HangupCall = new RoutedUICommand("","HangupCall", typeof(CustCommand));
        public static readonly RoutedUICommand HoldCall = new RoutedUICommand("","HoldCall", typeof(CustCommand));
        public static readonly RoutedUICommand ResumeCall = new RoutedUICommand("","ResumeCall", typeof(CustCommand));
        public static readonly RoutedUICommand ParkCall = new RoutedUICommand("", "ParkCall", typeof(CustCommand));
        public static readonly RoutedUICommand ParkFor = new RoutedUICommand("", "ParkFor", typeof(CustCommand));
        public static readonly RoutedUICommand TransferCall = new RoutedUICommand("", "TransferCall", typeof(CustCommand));
        public static readonly RoutedUICommand SupTransferCall = new RoutedUICommand("", "SupTransferCall", typeof(CustCommand));
        public static readonly RoutedUICommand ActivateSearch = new RoutedUICommand("", "ActivateSearch", typeof(CustCommand));
        public static readonly RoutedUICommand VMTransferCall = new RoutedUICommand("", "VMTransferCall", typeof(CustCommand));
        public static readonly RoutedUICommand MakeCall = new RoutedUICommand("", "MakeCall", typeof(CustCommand));
        public static readonly RoutedUICommand MessageToPhone = new RoutedUICommand("", "MessageToPhone", typeof(CustCommand));
        public static readonly RoutedUICommand PageToPhone = new RoutedUICommand("", "PageToPhone", typeof(CustCommand));
        public static readonly RoutedUICommand RedirectCall = new RoutedUICommand("", "RedirectCall", typeof(CustCommand));
        public static readonly RoutedUICommand ExcludeExt = new RoutedUICommand("", "ExcludeExt", typeof(CustCommand));
        public static readonly RoutedUICommand ChatExt = new RoutedUICommand("", "ChatExt", typeof(CustCommand));
        public static readonly RoutedUICommand ADTransfer = new RoutedUICommand("", "ADTransfer", typeof(CustCommand));
        public static readonly RoutedUICommand PhoneFWD = new RoutedUICommand("", "PhoneFWD", typeof(CustCommand));
        public static readonly RoutedUICommand ExtProp = new RoutedUICommand("", "ExtProp", typeof(CustCommand));
        public static readonly RoutedUICommand EditExtNotes = new RoutedUICommand("", "EditExtNotes", typeof(CustCommand));
        public static readonly RoutedUICommand Sticky = new RoutedUICommand("", "Sticky", typeof(CustCommand));
        public static readonly RoutedUICommand FFTransfer = new RoutedUICommand("", "FFTransfer", typeof(CustCommand));
        public static readonly RoutedUICommand EmailExt = new RoutedUICommand("", "EmailExt", typeof(CustCommand));
        public static readonly RoutedUICommand ChatLync = new RoutedUICommand("", "ChatLync", typeof(CustCommand));
        public static readonly RoutedUICommand ChatXMPP = new RoutedUICommand("", "ChatXMPP", typeof(CustCommand));
        public static readonly RoutedUICommand ChatGOOGLE = new RoutedUICommand("", "ChatGOOGLE", typeof(CustCommand));
        public static readonly RoutedUICommand SharePhone = new RoutedUICommand("", "SharePhone", typeof(CustCommand));
        public static readonly RoutedUICommand MapPhone = new RoutedUICommand("", "MapPhone", typeof(CustCommand));
        public static readonly RoutedUICommand CIDRedirect = new RoutedUICommand("", "CIDRedirect", typeof(CustCommand));
        public static readonly RoutedUICommand SetPicture = new RoutedUICommand("", "SetPicture", typeof(CustCommand));
        public static readonly RoutedUICommand SetPictureCID = new RoutedUICommand("", "SetPictureCID", typeof(CustCommand));
        public static readonly RoutedUICommand SetPictureName = new RoutedUICommand("", "SetPictureName", typeof(CustCommand));
        public static readonly RoutedUICommand ConferenceCall = new RoutedUICommand("", "ConferenceCall", typeof(CustCommand));
        public static readonly RoutedUICommand OnPageMessage = new RoutedUICommand("", "OnPageMessage", typeof(CustCommand));
        public static readonly RoutedUICommand TigerTextMessage = new RoutedUICommand("", "TigerTextMessage", typeof(CustCommand));
        public static readonly RoutedUICommand PredictiveTransfer = new RoutedUICommand("", "PredictiveTransfer", typeof(CustCommand));
        public static readonly RoutedUICommand TransferAfter = new RoutedUICommand("", "TransferAfter", typeof(CustCommand));
        public static readonly RoutedUICommand NotifyAfter = new RoutedUICommand("", "NotifyAfter", typeof(CustCommand));

        #endregion

        #region MYEG
        /// <summary>
        /// These three commands have name strings used nowhere else in the class and, like the
        /// rest, no gestures.
        /// </summary>
        public static readonly RoutedUICommand NewEG = new RoutedUICommand("", "NewEG", typeof(CustCommand));
        public static readonly RoutedUICommand ModifyEG = new RoutedUICommand("", "ModifyEG", typeof(CustCommand));
        public static readonly RoutedUICommand DeleteEG = new RoutedUICommand("", "DeleteEG", typeof(CustCommand));
        #endregion

        #region MyLO
        /// <summary>
        /// Uses the name MakeCall, as do the Global MakeCall, MakeCallMYAB and CallGlobalPrimary.
        /// Command bindings and CanExecute checks compare instances, not names, so a binding for
        /// this field does not react to the other three, while code that looks commands up by Name
        /// would find four matches.
        /// </summary>
        public static readonly RoutedUICommand MakeCallLO = new RoutedUICommand("", "MakeCall", typeof(CustCommand));
        /// <summary>
        /// Shares the name TransferCall with the Global TransferCall, TransferCallMYAB and
        /// TransferCallGlobalPrimary, yet it is a separate instance that needs its own binding.
        /// </summary>
        public static readonly RoutedUICommand TransferCallLO = new RoutedUICommand("", "TransferCall", typeof(CustCommand));
        /// <summary>
        /// Shares the name SupTransferCall with three other fields in the same way as
        /// TransferCallLO above.
        /// </summary>
        public static readonly RoutedUICommand SupTransferCallLO = new RoutedUICommand("", "SupTransferCall", typeof(CustCommand));        
        /// <summary>
        /// The name string is ViewConf, not the field name ViewConfLO, so a lookup by the field's
        /// name would miss it.
        /// </summary>
        public static readonly RoutedUICommand ViewConfLO = new RoutedUICommand("", "ViewConf", typeof(CustCommand));
        /// <summary>
        /// ExcludeLO is its own command with its own name, separate from ExcludeExt in the Global
        /// region.
        /// </summary>
        public static readonly RoutedUICommand ExcludeLO = new RoutedUICommand("", "ExcludeLO", typeof(CustCommand));

        #endregion

        #region Mypersonalab
        /// <summary>
        /// The first three commands of this region repeat the MakeCall, TransferCall and
        /// SupTransferCall names of the Global region. Each is still its own instance, so a window
        /// has to bind this field to respond to it.
        /// </summary>
        public static readonly RoutedUICommand MakeCallMYAB = new RoutedUICommand("", "MakeCall", typeof(CustCommand));
        public static readonly RoutedUICommand TransferCallMYAB = new RoutedUICommand("", "TransferCall", typeof(CustCommand));
        public static readonly RoutedUICommand SupTransferCallMYAB = new RoutedUICommand("", "SupTransferCall", typeof(CustCommand));
        /// <summary>
        /// From here to the end of the region each name string equals its field name, suffix
        /// included, so these names occur once in the class.
        /// </summary>
        public static readonly RoutedUICommand EmailMYAB = new RoutedUICommand("", "EmailMYAB", typeof(CustCommand));
        public static readonly RoutedUICommand DeleteMYAB = new RoutedUICommand("", "DeleteMYAB", typeof(CustCommand));
        public static readonly RoutedUICommand DeleteCatMYAB = new RoutedUICommand("", "DeleteCatMYAB", typeof(CustCommand));
        public static readonly RoutedUICommand SetPictureCIDMYAB = new RoutedUICommand("", "SetPictureCIDMYAB", typeof(CustCommand));
        public static readonly RoutedUICommand SetPictureNameMYAB = new RoutedUICommand("", "SetPictureNameMYAB", typeof(CustCommand));
        public static readonly RoutedUICommand NewMYAB = new RoutedUICommand("", "NewMYAB", typeof(CustCommand));
        public static readonly RoutedUICommand EditMYAB = new RoutedUICommand("", "EditMYAB", typeof(CustCommand));
        public static readonly RoutedUICommand ConferenceMYAB = new RoutedUICommand("", "ConferenceMYAB", typeof(CustCommand));
        #endregion

        #region GlobalAB

        /// <summary>
        /// The call commands are split by suffix. The Primary variant takes the plain name
        /// MakeCall, while the IPPhone, Mobile and Home variants get the names CallIPPhone,
        /// CallMobile and CallHome, which differ from their field names and appear only here.
        /// </summary>
        public static readonly RoutedUICommand CallGlobalPrimary = new RoutedUICommand("", "MakeCall", typeof(CustCommand));
        public static readonly RoutedUICommand CallGlobalIPPhone = new RoutedUICommand("", "CallIPPhone", typeof(CustCommand));
        public static readonly RoutedUICommand CallGlobalMobile = new RoutedUICommand("", "CallMobile", typeof(CustCommand));
        public static readonly RoutedUICommand CallGlobalHome = new RoutedUICommand("", "CallHome", typeof(CustCommand));

        /// <summary>
        /// Same pattern as the call group: Primary reuses the Global TransferCall name, and the
        /// other three get names of their own that drop the Global part of the field name.
        /// </summary>
        public static readonly RoutedUICommand TransferCallGlobalPrimary = new RoutedUICommand("", "TransferCall", typeof(CustCommand));
        public static readonly RoutedUICommand TransferCallGlobalIPPhone = new RoutedUICommand("", "TransferCallIPPhone", typeof(CustCommand));
        public static readonly RoutedUICommand TransferCallGlobalMobile = new RoutedUICommand("", "TransferCallMobile", typeof(CustCommand));
        public static readonly RoutedUICommand TransferCallGlobalHome = new RoutedUICommand("", "TransferCallHome", typeof(CustCommand));

        /// <summary>
        /// Same pattern again for the SupTransferCall family: only the Primary variant reuses a
        /// name found elsewhere.
        /// </summary>
        public static readonly RoutedUICommand SupTransferCallGlobalPrimary = new RoutedUICommand("", "SupTransferCall", typeof(CustCommand));
        public static readonly RoutedUICommand SupTransferCallGlobalIPPhone = new RoutedUICommand("", "SupTransferCallIPPhone", typeof(CustCommand));
        public static readonly RoutedUICommand SupTransferCallGlobalMobile = new RoutedUICommand("", "SupTransferCallMobile", typeof(CustCommand));
        public static readonly RoutedUICommand SupTransferCallGlobalHome = new RoutedUICommand("", "SupTransferCallHome", typeof(CustCommand));

        /// <summary>
        /// From the email pair to the end of the region the name strings equal the field names,
        /// Global suffix included.
        /// </summary>
        public static readonly RoutedUICommand EmailGlobalPrimary = new RoutedUICommand("", "EmailGlobalPrimary", typeof(CustCommand));
        public static readonly RoutedUICommand EmailGlobalSecondary = new RoutedUICommand("", "EmailGlobalSecondary", typeof(CustCommand));

        public static readonly RoutedUICommand DeleteGlobal = new RoutedUICommand("", "DeleteGlobal", typeof(CustCommand));

        public static readonly RoutedUICommand SetPictureCIDGlobal = new RoutedUICommand("", "SetPictureCIDGlobal", typeof(CustCommand));
        public static readonly RoutedUICommand SetPictureNameGlobal = new RoutedUICommand("", "SetPictureNameGlobal", typeof(CustCommand));

        public static readonly RoutedUICommand NewGlobal = new RoutedUICommand("", "NewGlobal", typeof(CustCommand));
        public static readonly RoutedUICommand EditGlobal = new RoutedUICommand("", "EditGlobal", typeof(CustCommand));

        public static readonly RoutedUICommand ConferenceGlobal = new RoutedUICommand("", "ConferenceGlobal", typeof(CustCommand));

        #endregion

        #region BLOCBA
        /// <summary>
        /// These three use their field names as name strings. Like every field here, they are
        /// created once by the static initializer and shared by every element that binds them.
        /// </summary>
        public static readonly RoutedUICommand BLOCBATag = new RoutedUICommand("", "BLOCBATag", typeof(CustCommand));
        public static readonly RoutedUICommand BLOCBAUnTag = new RoutedUICommand("", "BLOCBAUnTag", typeof(CustCommand));
        public static readonly RoutedUICommand BLOCBAViewCalls = new RoutedUICommand("", "BLOCBAViewCalls", typeof(CustCommand));
        #endregion
    }
}
