/*
 * Holds the bindable data objects for the SydaTix namespace: plain classes that derive from
 * ViewModelEntity and expose text, images, brushes and Visibility values through properties. They
 * are data holders only and contain no logic beyond the property accessors. Every setter checks
 * whether the incoming value differs from the stored field, and only then stores it and calls
 * NotifyPropertyChanged with the property's name as a string literal. The one link between classes
 * is egClass, which owns an ObservableCollection of egData and tracks one selected egData. No call
 * order is required: until a setter runs, string, image and brush fields are null, Visibility
 * fields are Visible and the double is 0.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls.Chart;

using Telerik.Windows.Controls;

namespace SydaTix {
    namespace ClassCustom {
        /// <summary>
        /// Describes one selected user. Almost every text field is paired with a Visibility field
        /// of the same stem (name/vname, department/vdepartment, and so on), so a view can show or
        /// hide each value on its own. The class is internal, unlike the public classes below it,
        /// so code outside this assembly cannot name it.
        /// </summary>
        internal class selectedUserData : ViewModelEntity {

            /// <summary>
            /// The fields are protected, so a derived class can write them directly; doing so skips
            /// the setter and sends no NotifyPropertyChanged, and a bound view keeps showing the
            /// old value until the property setter is used.
            /// </summary>
            protected string name;
            protected string department;
            protected string title;
            protected string company;
            protected string avail;
            protected string activity;
            protected string idle;
            protected string cap;
            protected string location;
            protected string office;
            protected string timezone;
            protected string contype;
            protected string source;
            protected string desc;
            protected string curcal;
            protected string nextcal;
            protected string nextcaltime;
            protected string meetsub;
            protected string meetloc;
            protected string notetype;
            protected string note;
            protected string notetime;
            protected string manager;
            /// <summary>
            /// For the photo, the setter's != test on this reference type compares references, not
            /// pixels. A new BitmapImage loaded from the same source still counts as a change and
            /// still notifies.
            /// </summary>
            protected BitmapImage photo;
            /// <summary>
            /// The status brush is compared by reference in its setter as well. Assigning a
            /// different Brush instance of the same colour raises a notification, while changing a
            /// property of the brush already stored does not pass through this setter at all.
            /// </summary>
            protected Brush statusphoto;
            /// <summary>
            /// Visibility is an enum whose default member is Visible. Until a setter runs, each of
            /// these flags reads Visible even though the matching text field is still null.
            /// </summary>
            protected Visibility vname;
            protected Visibility vdepartment;
            protected Visibility vtitle;
            protected Visibility vcompany;
            protected Visibility vavail;
            protected Visibility vactivity;
            protected Visibility vidle;
            protected Visibility vcap;
            protected Visibility vlocation;
            protected Visibility voffice;
            protected Visibility vtimezone;
            protected Visibility vcontype;
            protected Visibility vsource;
            protected Visibility vdesc;
            protected Visibility vcurcal;
            protected Visibility vnextcal;
            protected Visibility vnextcaltime;
            protected Visibility vmeetsub;
            protected Visibility vmeetloc;
            protected Visibility vnotetype;
            protected Visibility vnote;
            protected Visibility vnotetime;
            protected Visibility vmanager;
            /// <summary>
            /// Callstatus is the only Visibility field here with no text field of the same stem, so
            /// it stands on its own rather than gating a value.
            /// </summary>
            protected Visibility callstatus;

            /// <summary>
            /// The pattern used by every property in this file: string != compares contents, so
            /// assigning the same text again (for example "Sales" over "Sales") stores nothing and
            /// raises no notification. Assigning null over a non-null value counts as a change and
            /// does notify.
            /// </summary>
            public string Name {
                get { return this.name; }
                set { if (this.name != value) { this.name = value; NotifyPropertyChanged("Name"); } }
            }

            public string Title {
                get { return this.title; }
                set { if (this.title != value) { this.title = value; NotifyPropertyChanged("Title"); } }
            }
            public string Department {
                get { return this.department; }
                set { if (this.department != value) { this.department = value; NotifyPropertyChanged("Department"); } }
            }

            public string Company {
                get { return this.company; }
                set { if (this.company != value) { this.company = value; NotifyPropertyChanged("Company"); } }
            }

            public string Avail {
                get { return this.avail; }
                set { if (this.avail != value) { this.avail = value; NotifyPropertyChanged("Avail"); } }
            }

            public string Activity {
                get { return this.activity; }
                set { if (this.activity != value) { this.activity = value; NotifyPropertyChanged("Activity"); } }
            }

            public string Idle {
                get { return this.idle; }
                set { if (this.idle != value) { this.idle = value; NotifyPropertyChanged("Idle"); } }
            }

            public string Cap {
                get { return this.cap; }
                set { if (this.cap != value) { this.cap = value; NotifyPropertyChanged("Cap"); } }
            }

            public string Location {
                get { return this.location; }
                set { if (this.location != value) { this.location = value; NotifyPropertyChanged("Location"); } }
            }

            public string Office {
                get { return this.office; }
                set { if (this.office != value) { this.office = value; NotifyPropertyChanged("Office"); } }
            }

            public string Timezone {
                get { return this.timezone; }
                set { if (this.timezone != value) { this.timezone = value; NotifyPropertyChanged("Timezone"); } }
            }

            public string Contype {
                get { return this.contype; }
                set { if (this.contype != value) { this.contype = value; NotifyPropertyChanged("Contype"); } }
            }

            public string Source {
                get { return this.source; }
                set { if (this.source != value) { this.source = value; NotifyPropertyChanged("Source"); } }
            }

            public string Desc {
                get { return this.desc; }
                set { if (this.desc != value) { this.desc = value; NotifyPropertyChanged("Desc"); } }
            }

            public string Curcal {
                get { return this.curcal; }
                set { if (this.curcal != value) { this.curcal = value; NotifyPropertyChanged("Curcal"); } }
            }

            public string Nextcal {
                get { return this.nextcal; }
                set { if (this.nextcal != value) { this.nextcal = value; NotifyPropertyChanged("Nextcal"); } }
            }

            public string Nextcaltime {
                get { return this.nextcaltime; }
                set { if (this.nextcaltime != value) { this.nextcaltime = value; NotifyPropertyChanged("Nextcaltime"); } }
            }

            public string Meetsub {
                get { return this.meetsub; }
                set { if (this.meetsub != value) { this.meetsub = value; NotifyPropertyChanged("Meetsub"); } }
            }

            public string Meetloc {
                get { return this.meetloc; }
                set { if (this.meetloc != value) { this.meetloc = value; NotifyPropertyChanged("Meetloc"); } }
            }

            public string Notetype {
                get { return this.notetype; }
                set { if (this.notetype != value) { this.notetype = value; NotifyPropertyChanged("Notetype"); } }
            }

            public string Note {
                get { return this.note; }
                set { if (this.note != value) { this.note = value; NotifyPropertyChanged("Note"); } }
            }

            public string Notetime {
                get { return this.notetime; }
                set { if (this.notetime != value) { this.notetime = value; NotifyPropertyChanged("Notetime"); } }
            }

            public string Manager {
                get { return this.manager; }
                set { if (this.manager != value) { this.manager = value; NotifyPropertyChanged("Manager"); } }
            }
            /// <summary>
            /// Photo and Statusphoto share the reference-equality behaviour of their fields.
            /// Setting the same BitmapImage instance twice notifies once, and setting null clears
            /// the image and notifies if one was present.
            /// </summary>
            public BitmapImage Photo {
                get { return this.photo; }
                set { if (this.photo != value) { this.photo = value; NotifyPropertyChanged("Photo"); } }
            }
            public Brush Statusphoto {
                get { return this.statusphoto; }
                set { if (this.statusphoto != value) { this.statusphoto = value; NotifyPropertyChanged("Statusphoto"); } }
            }
            /// <summary>
            /// The Visibility setters compare enum values. Moving from Visible to Collapsed
            /// notifies, but setting Collapsed a second time does nothing, so repeated hide calls
            /// raise no extra events.
            /// </summary>
            public Visibility Vname {
                get { return this.vname; }
                set { if (this.vname != value) { this.vname = value; NotifyPropertyChanged("Vname"); } }
            }

            public Visibility Vtitle {
                get { return this.vtitle; }
                set { if (this.vtitle != value) { this.vtitle = value; NotifyPropertyChanged("Vtitle"); } }
            }
            public Visibility Vdepartment {
                get { return this.vdepartment; }
                set { if (this.vdepartment != value) { this.vdepartment = value; NotifyPropertyChanged("Vdepartment"); } }
            }

            public Visibility Vcompany {
                get { return this.vcompany; }
                set { if (this.vcompany != value) { this.vcompany = value; NotifyPropertyChanged("Vcompany"); } }
            }

            public Visibility Vavail {
                get { return this.vavail; }
                set { if (this.vavail != value) { this.vavail = value; NotifyPropertyChanged("Vavail"); } }
            }

            public Visibility Vactivity {
                get { return this.vactivity; }
                set { if (this.vactivity != value) { this.vactivity = value; NotifyPropertyChanged("Vactivity"); } }
            }

            public Visibility Vidle {
                get { return this.vidle; }
                set { if (this.vidle != value) { this.vidle = value; NotifyPropertyChanged("Vidle"); } }
            }

            public Visibility Vcap {
                get { return this.vcap; }
                set { if (this.vcap != value) { this.vcap = value; NotifyPropertyChanged("Vcap"); } }
            }

            public Visibility Vlocation {
                get { return this.vlocation; }
                set { if (this.vlocation != value) { this.vlocation = value; NotifyPropertyChanged("Vlocation"); } }
            }

            public Visibility Voffice {
                get { return this.voffice; }
                set { if (this.voffice != value) { this.voffice = value; NotifyPropertyChanged("Voffice"); } }
            }

            public Visibility Vtimezone {
                get { return this.vtimezone; }
                set { if (this.vtimezone != value) { this.vtimezone = value; NotifyPropertyChanged("Vtimezone"); } }
            }

            public Visibility Vcontype {
                get { return this.vcontype; }
                set { if (this.vcontype != value) { this.vcontype = value; NotifyPropertyChanged("Vcontype"); } }
            }

            public Visibility Vsource {
                get { return this.vsource; }
                set { if (this.vsource != value) { this.vsource = value; NotifyPropertyChanged("Vsource"); } }
            }

            public Visibility Vdesc {
                get { return this.vdesc; }
                set { if (this.vdesc != value) { this.vdesc = value; NotifyPropertyChanged("Vdesc"); } }
            }

            public Visibility Vcurcal {
                get { return this.vcurcal; }
                set { if (this.vcurcal != value) { this.vcurcal = value; NotifyPropertyChanged("Vcurcal"); } }
            }

            public Visibility Vnextcal {
                get { return this.vnextcal; }
                set { if (this.vnextcal != value) { this.vnextcal = value; NotifyPropertyChanged("Vnextcal"); } }
            }

            public Visibility Vnextcaltime {
                get { return this.vnextcaltime; }
                set { if (this.vnextcaltime != value) { this.vnextcaltime = value; NotifyPropertyChanged("Vnextcaltime"); } }
            }

            public Visibility Vmeetsub {
                get { return this.vmeetsub; }
                set { if (this.vmeetsub != value) { this.vmeetsub = value; NotifyPropertyChanged("Vmeetsub"); } }
            }

            public Visibility Vmeetloc {
                get { return this.vmeetloc; }
                set { if (this.vmeetloc != value) { this.vmeetloc = value; NotifyPropertyChanged("Vmeetloc"); } }
            }

            public Visibility Vnotetype {
                get { return this.vnotetype; }
                set { if (this.vnotetype != value) { this.vnotetype = value; NotifyPropertyChanged("Vnotetype"); } }
            }

            public Visibility Vnote {
                get { return this.vnote; }
                set { if (this.vnote != value) { this.vnote = value; NotifyPropertyChanged("Vnote"); } }
            }

            public Visibility Vnotetime {
                get { return this.vnotetime; }
                set { if (this.vnotetime != value) { this.vnotetime = value; NotifyPropertyChanged("Vnotetime"); } }
            }

            public Visibility Vmanager {
                get { return this.vmanager; }
                set { if (this.vmanager != value) { this.vmanager = value; NotifyPropertyChanged("Vmanager"); } }
            }
            /// <summary>
            /// The string passed to NotifyPropertyChanged must match the property name exactly.
            /// Renaming any property here without changing its literal means listeners that match
            /// on the name stop seeing the change.
            /// </summary>
            public Visibility Callstatus {
                get { return this.callstatus; }
                set { if (this.callstatus != value) { this.callstatus = value; NotifyPropertyChanged("Callstatus"); } }
            }
        }
        /// <summary>
        /// Holds one chat entry: a picture, two extension strings, the message text and its time
        /// text. All values are kept as strings, so any formatting of the time happens before it
        /// reaches Msgtime.
        /// </summary>
        public class chatData : ViewModelEntity {
            protected BitmapImage photo;
            protected string toext;
            protected string fromext;
            protected string msg;
            protected string msgtime;
            /// <summary>
            /// Same reference comparison as the other image properties. Reusing one cached
            /// BitmapImage across many chatData rows is possible, and a row only notifies when it
            /// receives a different instance.
            /// </summary>
            public BitmapImage Photo {
                get { return this.photo; }
                set { if (this.photo != value) { this.photo = value; NotifyPropertyChanged("Photo"); } }
            }
            /// <summary>
            /// Toext and Fromext are independent strings. Nothing here checks that they differ or
            /// that either one is non-null.
            /// </summary>
            public string Toext {
                get { return this.toext; }
                set { if (this.toext != value) { this.toext = value; NotifyPropertyChanged("Toext"); } }
            }
            public string Fromext {
                get { return this.fromext; }
                set { if (this.fromext != value) { this.fromext = value; NotifyPropertyChanged("Fromext"); } }
            }
            public string Msg {
                get { return this.msg; }
                set { if (this.msg != value) { this.msg = value; NotifyPropertyChanged("Msg"); } }
            }
            public string Msgtime {
                get { return this.msgtime; }
                set { if (this.msgtime != value) { this.msgtime = value; NotifyPropertyChanged("Msgtime"); } }
            }
        }
        /// <summary>
        /// Combines a list of egData items with one selected item. It is the only class in this
        /// file that holds other view-model objects rather than only text, images and brushes.
        /// </summary>
        public class egClass : ViewModelEntity {
            /// <summary>
            /// Starts null. Nothing in this class checks that the value assigned to SelectedEG is a
            /// member of ExtGroups, so a caller can select an item that is not in the list.
            /// </summary>
            protected egData selectedEG;
            /// <summary>
            /// The collection is created with the object, so ExtGroups is never null unless null is
            /// assigned through the setter. Items added to or removed from this instance are
            /// reported through ObservableCollection's own collection-change events.
            /// </summary>
            protected ObservableCollection<egData> extGroups = new ObservableCollection<egData>();
            /// <summary>
            /// The setter replaces the reference without comparing and without calling
            /// NotifyPropertyChanged. Observers keep any reference they took to the previous
            /// collection, so adding to and removing from the existing instance is the path that
            /// reaches them.
            /// </summary>
            public ObservableCollection<egData> ExtGroups {
                get { return this.extGroups; }
                set { this.extGroups = value; }
            }
            /// <summary>
            /// Selection change is notified only when a different egData reference is assigned.
            /// egData does not override equality, so two separate objects with the same Description
            /// still count as different.
            /// </summary>
            public egData SelectedEG {
                get { return this.selectedEG; }
                set { if (this.selectedEG != value) { this.selectedEG = value; NotifyPropertyChanged("SelectedEG"); } }
            }

        }

        /// <summary>
        /// Holds one entry of egClass.ExtGroups: a description, a type string Etype and a picture.
        /// Etype is free text, with no set of allowed values enforced here.
        /// </summary>
        public class egData : ViewModelEntity {
            protected string description;
            protected string etype;
            protected BitmapImage photo;
            public string Description {
                get { return this.description; }
                set { if (this.description != value) { this.description = value; NotifyPropertyChanged("Description"); } }
            }
            public string Etype {
                get { return this.etype; }
                set { if (this.etype != value) { this.etype = value; NotifyPropertyChanged("Etype"); } }
            }
            /// <summary>
            /// An item with no picture keeps Photo null until one is assigned.
            /// </summary>
            public BitmapImage Photo {
                get { return this.photo; }
                set { if (this.photo != value) { this.photo = value; NotifyPropertyChanged("Photo"); } }
            }
        }
        /// <summary>
        /// Holds the richest row type in the file. Identity and presence text sits beside several
        /// description/icon pairs (status, phone, hunt, vm, xmpp, notes), each pair set through its
        /// own two properties. The pairs are not tied together in code, so updating a description
        /// does not update its icon.
        /// </summary>
        public class extData : ViewModelEntity {
            //common
            protected string ext;
            protected string name;
            protected string channel;
            protected BitmapImage photo;
            //ext options
            protected string title;
            protected string department;
            protected string notes;
            /// <summary>
            /// The notes icon is separate from the Notes text and from the Pnotes and Snotes
            /// strings further down. Each of these four values is stored and notified on its own.
            /// </summary>
            protected BitmapImage notesicon;
            protected string statusdesc;
            protected BitmapImage phoneicon;
            protected string phonedesc;
            protected BitmapImage statusicon;
            protected string huntdesc;
            protected BitmapImage hunticon;
            protected string vmdesc;
            protected BitmapImage vmicon;
            protected string xmppdesc;
            protected BitmapImage xmppicon;
            protected string xmppacct;
            /// <summary>
            /// Rowcolor and Ibackground hold colours or backgrounds as strings, while
            /// Statusbackground and Bkbackground hold Brush objects. String values are compared by
            /// content, brushes by reference.
            /// </summary>
            protected string rowcolor;
            protected string email;
            protected string upn;
            protected string time;
            protected string ibackground;
            protected BitmapImage cidphoto;
            /// <summary>
            /// The two brush fields start null. Until a brush is assigned, whatever reads
            /// Statusbackground or Bkbackground receives null rather than a default brush.
            /// </summary>
            protected Brush statusbackground;
            protected Brush bkbackground;
            protected string pnotes;
            protected string snotes;
            protected string office;

            /// <summary>
            /// Ext is compared as text. "100" and "0100" are different values, and both a change
            /// between them and a change to null trigger a notification.
            /// </summary>
            public string Ext {
                get { return this.ext; }
                set { if (this.ext != value) { this.ext = value; NotifyPropertyChanged("Ext"); } }
            }
            public string Name {
                get { return this.name; }
                set { if (this.name != value) { this.name = value; NotifyPropertyChanged("Name"); } }
            }
            public string Channel {
                get { return this.channel; }
                set { if (this.channel != value) { this.channel = value; NotifyPropertyChanged("Channel"); } }
            }
            public BitmapImage Photo {
                get { return this.photo; }
                set { if (this.photo != value) { this.photo = value; NotifyPropertyChanged("Photo"); } }
            }
            /// <summary>
            /// Cidphoto is a second image separate from Photo. Each has its own setter and
            /// notification name, so replacing one leaves the other unchanged.
            /// </summary>
            public BitmapImage Cidphoto {
                get { return this.cidphoto; }
                set { if (this.cidphoto != value) { this.cidphoto = value; NotifyPropertyChanged("Cidphoto"); } }
            }
            public string Title {
                get { return this.title; }
                set { if (this.title != value) { this.title = value; NotifyPropertyChanged("Title"); } }
            }
            public string Department {
                get { return this.department; }
                set { if (this.department != value) { this.department = value; NotifyPropertyChanged("Department"); } }
            }
            public string Notes {
                get { return this.notes; }
                set { if (this.notes != value) { this.notes = value; NotifyPropertyChanged("Notes"); } }
            }
            public BitmapImage Notesicon {
                get { return this.notesicon; }
                set { if (this.notesicon != value) { this.notesicon = value; NotifyPropertyChanged("Notesicon"); } }
            }
            public string Statusdesc {
                get { return this.statusdesc; }
                set { if (this.statusdesc != value) { this.statusdesc = value; NotifyPropertyChanged("Statusdesc"); } }
            }
            public BitmapImage Statusicon {
                get { return this.statusicon; }
                set { if (this.statusicon != value) { this.statusicon = value; NotifyPropertyChanged("Statusicon"); } }
            }
            public string Phonedesc {
                get { return this.phonedesc; }
                set { if (this.phonedesc != value) { this.phonedesc = value; NotifyPropertyChanged("Phonedesc"); } }
            }
            public BitmapImage Phoneicon {
                get { return this.phoneicon; }
                set { if (this.phoneicon != value) { this.phoneicon = value; NotifyPropertyChanged("Phoneicon"); } }
            }
            public string Huntdesc {
                get { return this.huntdesc; }
                set { if (this.huntdesc != value) { this.huntdesc = value; NotifyPropertyChanged("Huntdesc"); } }
            }
            public BitmapImage Hunticon {
                get { return this.hunticon; }
                set { if (this.hunticon != value) { this.hunticon = value; NotifyPropertyChanged("Hunticon"); } }
            }
            public string Xmppdesc {
                get { return this.xmppdesc; }
                set { if (this.xmppdesc != value) { this.xmppdesc = value; NotifyPropertyChanged("Xmppdesc"); } }
            }
            public BitmapImage Xmppicon {
                get { return this.xmppicon; }
                set { if (this.xmppicon != value) { this.xmppicon = value; NotifyPropertyChanged("Xmppicon"); } }
            }
            public string Xmppacct {
                get { return this.xmppacct; }
                set { if (this.xmppacct != value) { this.xmppacct = value; NotifyPropertyChanged("Xmppacct"); } }
            }
            /// <summary>
            /// Each property's notification name is its own capitalised field name ("Rowcolor", not
            /// "RowColor"), so binding paths must use this exact casing.
            /// </summary>
            public string Rowcolor {
                get { return this.rowcolor; }
                set { if (this.rowcolor != value) { this.rowcolor = value; NotifyPropertyChanged("Rowcolor"); } }
            }
            public string Email {
                get { return this.email; }
                set { if (this.email != value) { this.email = value; NotifyPropertyChanged("Email"); } }
            }
            public string Upn {
                get { return this.upn; }
                set { if (this.upn != value) { this.upn = value; NotifyPropertyChanged("Upn"); } }
            }
            public string Vmdesc {
                get { return this.vmdesc; }
                set { if (this.vmdesc != value) { this.vmdesc = value; NotifyPropertyChanged("Vmdesc"); } }
            }
            public BitmapImage Vmicon {
                get { return this.vmicon; }
                set { if (this.vmicon != value) { this.vmicon = value; NotifyPropertyChanged("Vmicon"); } }
            }
            /// <summary>
            /// Time is a string, so any elapsed-time or clock formatting is done by whoever assigns
            /// it. Reassigning the same formatted text, for example "00:42" twice, raises only one
            /// notification.
            /// </summary>
            public string Time {
                get { return this.time; }
                set { if (this.time != value) { this.time = value; NotifyPropertyChanged("Time"); } }
            }
            public string Ibackground {
                get { return this.ibackground; }
                set { if (this.ibackground != value) { this.ibackground = value; NotifyPropertyChanged("Ibackground"); } }
            }
            /// <summary>
            /// Statusbackground and Bkbackground notify on reference change only. Reusing a shared,
            /// frozen brush instance for many rows sends no notification when a row is given the
            /// brush it already has.
            /// </summary>
            public Brush Statusbackground {
                get { return this.statusbackground; }
                set { if (this.statusbackground != value) { this.statusbackground = value; NotifyPropertyChanged("Statusbackground"); } }
            }
            public Brush Bkbackground {
                get { return this.bkbackground; }
                set { if (this.bkbackground != value) { this.bkbackground = value; NotifyPropertyChanged("Bkbackground"); } }
            }

            public string Pnotes {
                get { return this.pnotes; }
                set { if (this.pnotes != value) { this.pnotes = value; NotifyPropertyChanged("Pnotes"); } }
            }

            public string Snotes {
                get { return this.snotes; }
                set { if (this.snotes != value) { this.snotes = value; NotifyPropertyChanged("Snotes"); } }
            }
            public string Office {
                get { return this.office; }
                set { if (this.office != value) { this.office = value; NotifyPropertyChanged("Office"); } }
            }
        }

        /// <summary>
        /// Holds a number, a name, a type string Ltype and a picture for one entry. Number is text,
        /// so leading zeros and symbols are kept exactly as given.
        /// </summary>
        public class loData : ViewModelEntity {
            protected string number;
            protected string name;
            protected string ltype;
            protected BitmapImage photo;
            public string Number {
                get { return this.number; }
                set { if (this.number != value) { this.number = value; NotifyPropertyChanged("Number"); } }
            }
            public string Name {
                get { return this.name; }
                set { if (this.name != value) { this.name = value; NotifyPropertyChanged("Name"); } }
            }
            public string Ltype {
                get { return this.ltype; }
                set { if (this.ltype != value) { this.ltype = value; NotifyPropertyChanged("Ltype"); } }
            }
            public BitmapImage Photo {
                get { return this.photo; }
                set { if (this.photo != value) { this.photo = value; NotifyPropertyChanged("Photo"); } }
            }
        }
        /// <summary>
        /// Holds one call row. Channel, line, number, name, time, state and context are all plain
        /// strings, and StatusIcon carries the matching image. State is free text, and this class
        /// does not map it to an icon.
        /// </summary>
        public class mycallData : ViewModelEntity {
            protected string channel;
            protected string line;
            protected string number;
            protected string name;
            protected string time;
            protected string state;
            protected string context;
            protected BitmapImage statusicon;
            public string Channel {
                get { return this.channel; }
                set { if (this.channel != value) { this.channel = value; NotifyPropertyChanged("Channel"); } }
            }
            public string Line {
                get { return this.line; }
                set { if (this.line != value) { this.line = value; NotifyPropertyChanged("Line"); } }
            }
            public string Number {
                get { return this.number; }
                set { if (this.number != value) { this.number = value; NotifyPropertyChanged("Number"); } }
            }
            public string Name {
                get { return this.name; }
                set { if (this.name != value) { this.name = value; NotifyPropertyChanged("Name"); } }
            }
            public string Time {
                get { return this.time; }
                set { if (this.time != value) { this.time = value; NotifyPropertyChanged("Time"); } }
            }
            public string State {
                get { return this.state; }
                set { if (this.state != value) { this.state = value; NotifyPropertyChanged("State"); } }
            }
            public string Context {
                get { return this.context; }
                set { if (this.context != value) { this.context = value; NotifyPropertyChanged("Context"); } }
            }
            /// <summary>
            /// This property uses a capital I ("StatusIcon") in both its name and its notification
            /// string, unlike Statusicon in extData. A path that works on one class must be spelled
            /// differently for the other.
            /// </summary>
            public BitmapImage StatusIcon {
                get { return this.statusicon; }
                set { if (this.statusicon != value) { this.statusicon = value; NotifyPropertyChanged("StatusIcon"); } }
            }
        }

        /// <summary>
        /// Holds one parked-call entry: the slot and channel, caller id and name, time values, and
        /// who the call is parked for and by. Three of the values are BitmapImages, each stored and
        /// notified on its own.
        /// </summary>
        public class parkData : ViewModelEntity {
            protected string slot;
            protected string channel;
            protected string timeout;
            protected string callerid;
            protected string calleridname;
            protected string time;
            protected string parkedforname;
            protected string parkedforext;
            protected string parkedby;
            /// <summary>
            /// Parkedforpic, Parkedbypic and Calleridpic are independent references. The same
            /// BitmapImage instance may be assigned to more than one of them, and each property
            /// notifies on its own.
            /// </summary>
            protected BitmapImage parkedforpic;
            protected BitmapImage parkedbypic;
            protected BitmapImage calleridpic;
            /// <summary>
            /// Backcolor is a string, not a Brush. Its setter compares contents, so "Red" over
            /// "Red" sends no notification, while "Red" over "red" does.
            /// </summary>
            protected string backcolor;
            public string Slot {
                get { return this.slot; }
                set { if (this.slot != value) { this.slot = value; NotifyPropertyChanged("Slot"); } }
            }
            public string Channel {
                get { return this.channel; }
                set { if (this.channel != value) { this.channel = value; NotifyPropertyChanged("Channel"); } }
            }
            /// <summary>
            /// Timeout and Time are both strings kept side by side. Nothing here computes one from
            /// the other or checks that either holds a number.
            /// </summary>
            public string Timeout {
                get { return this.timeout; }
                set { if (this.timeout != value) { this.timeout = value; NotifyPropertyChanged("Timeout"); } }
            }
            public string Callerid {
                get { return this.callerid; }
                set { if (this.callerid != value) { this.callerid = value; NotifyPropertyChanged("Callerid"); } }
            }
            public string Calleridname {
                get { return this.calleridname; }
                set { if (this.calleridname != value) { this.calleridname = value; NotifyPropertyChanged("Calleridname"); } }
            }
            public string Time {
                get { return this.time; }
                set { if (this.time != value) { this.time = value; NotifyPropertyChanged("Time"); } }
            }
            public string Parkedforname {
                get { return this.parkedforname; }
                set { if (this.parkedforname != value) { this.parkedforname = value; NotifyPropertyChanged("Parkedforname"); } }
            }
            public string Parkedforext {
                get { return this.parkedforext; }
                set { if (this.parkedforext != value) { this.parkedforext = value; NotifyPropertyChanged("Parkedforext"); } }
            }
            public string Parkedby {
                get { return this.parkedby; }
                set { if (this.parkedby != value) { this.parkedby = value; NotifyPropertyChanged("Parkedby"); } }
            }
            public BitmapImage Parkedforpic {
                get { return this.parkedforpic; }
                set { if (this.parkedforpic != value) { this.parkedforpic = value; NotifyPropertyChanged("Parkedforpic"); } }
            }
            public BitmapImage Parkedbypic {
                get { return this.parkedbypic; }
                set { if (this.parkedbypic != value) { this.parkedbypic = value; NotifyPropertyChanged("Parkedbypic"); } }
            }
            public BitmapImage Calleridpic {
                get { return this.calleridpic; }
                set { if (this.calleridpic != value) { this.calleridpic = value; NotifyPropertyChanged("Calleridpic"); } }
            }
            public string Backcolor {
                get { return this.backcolor; }
                set { if (this.backcolor != value) { this.backcolor = value; NotifyPropertyChanged("Backcolor"); } }
            }

        }

        /// <summary>
        /// Holds status-bar values: text counts, several BitmapImage indicators, a version string,
        /// CPU and memory readings, licence counts and the Qbar/Qtip pair. Each indicator is a
        /// separate nullable image, so clearing one means assigning null, which notifies only if an
        /// image was set.
        /// </summary>
        public class statusBarData : ViewModelEntity {
            protected string lines;
            protected string phones;
            protected BitmapImage hybrid;
            protected string hybridtip;
            protected string version;
            protected BitmapImage sqlbroken;
            protected BitmapImage socketbroken;
            protected BitmapImage update;
            protected BitmapImage failover;
            /// <summary>
            /// The CPU reading is kept twice: Cpu as display text and Dcpu as a double. They are
            /// separate fields, so both setters must be called to keep them in step, for example
            /// Cpu = "37%" and Dcpu = 37.
            /// </summary>
            protected string cpu;
            protected double dcpu;
            protected string memory;
            protected string licenses;
            protected string used;
            protected string qbar;
            protected string qtip;
            public string Lines {
                get { return this.lines; }
                set { if (this.lines != value) { this.lines = value; NotifyPropertyChanged("Lines"); } }
            }
            public string Phones {
                get { return this.phones; }
                set { if (this.phones != value) { this.phones = value; NotifyPropertyChanged("Phones"); } }
            }

            /// <summary>
            /// The setter compares the parameter with the hybrid field, which is the same field
            /// that this.hybrid names, so it follows the same reference-comparison rule as the
            /// other image setters.
            /// </summary>
            public BitmapImage Hybrid {
                get { return this.hybrid; }
                set { if (hybrid != value) { this.hybrid = value; NotifyPropertyChanged("Hybrid"); } }
            }

            public string Hybridtip {
                get { return this.hybridtip; }
                set { if (this.hybridtip != value) { this.hybridtip = value; NotifyPropertyChanged("Hybridtip"); } }
            }

            public string Version {
                get { return this.version; }
                set { if (this.version != value) { this.version = value; NotifyPropertyChanged("Version"); } }
            }

            /// <summary>
            /// Sqlbroken, Socketbroken, Update and Failover are separate images. Showing or hiding
            /// an indicator depends only on whether an image (or null) is assigned, because this
            /// class has no Visibility flags.
            /// </summary>
            public BitmapImage Sqlbroken {
                get { return this.sqlbroken; }
                set { if (this.sqlbroken != value) { this.sqlbroken = value; NotifyPropertyChanged("Sqlbroken"); } }
            }

            public BitmapImage Socketbroken {
                get { return this.socketbroken; }
                set { if (this.socketbroken != value) { this.socketbroken = value; NotifyPropertyChanged("Socketbroken"); } }
            }
            public BitmapImage Update {
                get { return this.update; }
                set { if (this.update != value) { this.update = value; NotifyPropertyChanged("Update"); } }
            }
            public BitmapImage Failover {
                get { return this.failover; }
                set { if (this.failover != value) { this.failover = value; NotifyPropertyChanged("Failover"); } }
            }
            public string Cpu {
                get { return this.cpu; }
                set { if (this.cpu != value) { this.cpu = value; NotifyPropertyChanged("Cpu"); } }
            }
            /// <summary>
            /// Dcpu uses double inequality. 37.0 over 37.0 sends no notification, but NaN != NaN is
            /// true, so assigning double.NaN notifies on every call even when the value does not
            /// change.
            /// </summary>
            public double Dcpu {
                get { return this.dcpu; }
                set { if (this.dcpu != value) { this.dcpu = value; NotifyPropertyChanged("Dcpu"); } }
            }
            public string Memory {
                get { return this.memory; }
                set { if (this.memory != value) { this.memory = value; NotifyPropertyChanged("Memory"); } }
            }
            /// <summary>
            /// The property is spelled Liceses and so is its notification string, while the backing
            /// field is licenses. Binding paths must use the Liceses spelling for change
            /// notifications to match.
            /// </summary>
            public string Liceses {
                get { return this.licenses; }
                set { if (this.licenses != value) { this.licenses = value; NotifyPropertyChanged("Liceses"); } }
            }
            /// <summary>
            /// Used and Liceses are independent strings. No code here compares them or computes a
            /// remainder, so any arithmetic happens before they are assigned.
            /// </summary>
            public string Used {
                get { return this.used; }
                set { if (this.used != value) { this.used = value; NotifyPropertyChanged("Used"); } }
            }
            /// <summary>
            /// Qbar and Qtip are a pair of strings with separate setters. Keeping them consistent
            /// is up to the caller.
            /// </summary>
            public string Qbar {
                get { return this.qbar; }
                set { if (this.qbar != value) { this.qbar = value; NotifyPropertyChanged("Qbar"); } }
            }
            public string Qtip {
                get { return this.qtip; }
                set { if (this.qtip != value) { this.qtip = value; NotifyPropertyChanged("Qtip"); } }
            }
        }

        /// <summary>
        /// Has no fields and no members beyond a public parameterless constructor, so an instance
        /// carries no state.
        /// </summary>
        public class ViewModels {
            /// <summary>
            /// The empty body means creating a ViewModels object sets up nothing, and the data
            /// classes above do not depend on it.
            /// </summary>
            public ViewModels() {
            }
        }
    }
}
