using System.Windows.Media;

namespace SydaTix.ClassGlobals
{
    /// <summary>The records that the caches and call lists of Globals hold.</summary>
    public static partial class Globals
    {
        /// <summary>A call as the phone server reports it.</summary>
        public class CallsClass
        {
            public string Channel { get; set; }
            public string Extension { get; set; }
            public string Line { get; set; }
            public string Callerid { get; set; }
            public string Calleridname { get; set; }
            public string State { get; set; }
            public string Privilege { get; set; }
            public string Linkedchannel { get; set; }
            public string Seconds { get; set; }
            public string Dnis { get; set; }
            public string Uniqueid { get; set; }
            public string Context { get; set; }
            public string Account { get; set; }

            public CallsClass(string channel, string extension, string line, string callerid, string calleridname, string state,
                string privilege, string linkedchannel, string seconds, string dnis, string uniqueid, string context, string account)
            {
                Channel = channel; Extension = extension; Line = line; Callerid = callerid; Calleridname = calleridname; State = state;
                Privilege = privilege; Linkedchannel = linkedchannel; Seconds = seconds; Dnis = dnis; Uniqueid = uniqueid; Context = context; Account = account;
            }
        }

        /// <summary>An entry of the personal address book.</summary>
        public class cacheAB
        {
            public string Number { get; set; }
            public string Name { get; set; }
            public string Category { get; set; }
            public string Email { get; set; }
            public string Notes { get; set; }
            public string Rowguid { get; set; }
            public ImageSource Photo { get; set; }

            public cacheAB(string number, string name, string category, string email, string notes, string rowguid, ImageSource photo)
            {
                Number = number; Name = name; Category = category; Email = email; Notes = notes; Rowguid = rowguid; Photo = photo;
            }
        }

        /// <summary>An entry of the global address book.</summary>
        public class cachGlobalAB
        {
            public string Rowguid { get; set; }
            public string Primayphone { get; set; }
            public string Name { get; set; }
            public string Category { get; set; }
            public string Company { get; set; }
            public string Email { get; set; }
            public string Email2 { get; set; }
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string Zip { get; set; }
            public string Country { get; set; }
            public string Firstname { get; set; }
            public string Lastname { get; set; }
            public string Title { get; set; }
            public string Department { get; set; }
            public string Ipphone { get; set; }
            public string Mobile { get; set; }
            public string Home { get; set; }
            public string Pager { get; set; }
            public string Fax { get; set; }
            public string Manager { get; set; }
            public string Office { get; set; }
            public string Location { get; set; }
            public string Notes { get; set; }
            public string Custom1 { get; set; }
            public string Custom2 { get; set; }
            public string Custom3 { get; set; }
            public string Custom4 { get; set; }
            public string Custom5 { get; set; }
            public string Custom6 { get; set; }
            public string Custom7 { get; set; }
            public string Custom8 { get; set; }
            public string Custom9 { get; set; }
            public string Custom10 { get; set; }
            public ImageSource Photo { get; set; }

            public cachGlobalAB(string rowguid, string primayphone, string name, string category, string company, string email, string email2,
                string address1, string address2, string city, string state, string zip, string country, string firstname, string lastname,
                string title, string department, string ipphone, string mobile, string home, string pager, string fax, string manager,
                string office, string location, string notes, string custom1, string custom2, string custom3, string custom4, string custom5,
                string custom6, string custom7, string custom8, string custom9, string custom10, ImageSource photo)
            {
                Rowguid = rowguid; Primayphone = primayphone; Name = name; Category = category; Company = company; Email = email; Email2 = email2;
                Address1 = address1; Address2 = address2; City = city; State = state; Zip = zip; Country = country; Firstname = firstname;
                Lastname = lastname; Title = title; Department = department; Ipphone = ipphone; Mobile = mobile; Home = home; Pager = pager;
                Fax = fax; Manager = manager; Office = office; Location = location; Notes = notes; Custom1 = custom1; Custom2 = custom2;
                Custom3 = custom3; Custom4 = custom4; Custom5 = custom5; Custom6 = custom6; Custom7 = custom7; Custom8 = custom8;
                Custom9 = custom9; Custom10 = custom10; Photo = photo;
            }
        }

        /// <summary>An extension of the phone system with its directory details.</summary>
        public class cacheExt
        {
            public string Ext { get; set; }
            public string Name { get; set; }
            public string Title { get; set; }
            public string Department { get; set; }
            public int Order { get; set; }
            public string Email { get; set; }
            public string Upn { get; set; }
            public string Office { get; set; }

            public cacheExt(string ext, string name, string title, string department, int order, string email, string upn, string office)
            {
                Ext = ext; Name = name; Title = title; Department = department; Order = order; Email = email; Upn = upn; Office = office;
            }
        }

        /// <summary>A person of the directory (Active Directory) with the people around them.</summary>
        public class cacheAD
        {
            public string Ext { get; set; }
            public string Name { get; set; }
            public string Title { get; set; }
            public string Department { get; set; }
            public string Company { get; set; }
            public string Office { get; set; }
            public string Location { get; set; }
            public string Email { get; set; }
            public string Upn { get; set; }
            public string Manager { get; set; }
            public string Assistant { get; set; }
            public string Secretary { get; set; }
            public string Mobile { get; set; }
            public string Home { get; set; }
            public string Fax { get; set; }
            public string Notes { get; set; }
            public ImageSource Photo { get; set; }
            public string Sam { get; set; }
            public string Dn { get; set; }

            public cacheAD(string ext, string name, string title, string department, string company, string office, string location, string email,
                string upn, string manager, string assistant, string secretary, string mobile, string home, string fax, string notes,
                ImageSource photo, string sam, string dn)
            {
                Ext = ext; Name = name; Title = title; Department = department; Company = company; Office = office; Location = location; Email = email;
                Upn = upn; Manager = manager; Assistant = assistant; Secretary = secretary; Mobile = mobile; Home = home; Fax = fax; Notes = notes;
                Photo = photo; Sam = sam; Dn = dn;
            }
        }

        /// <summary>A group of extensions.</summary>
        public class cacheGroup
        {
            public string Ext { get; set; }
            public string Location { get; set; }
            public string LocationType { get; set; }

            public cacheGroup(string ext, string location, string locationType) { Ext = ext; Location = location; LocationType = locationType; }
        }

        public class cacheGroupOrder
        {
            public string Ext { get; set; }
            public string Name { get; set; }
            public int Order { get; set; }

            public cacheGroupOrder(string ext, string name, int order) { Ext = ext; Name = name; Order = order; }
        }

        /// <summary>A group named for a range of numbers.</summary>
        public class cacheGroupRange
        {
            public string Location { get; set; }
            public long StartNum { get; set; }
            public long EndNum { get; set; }

            public cacheGroupRange(string location, long startNum, long endNum) { Location = location; StartNum = startNum; EndNum = endNum; }
        }
            public class UserNotes
        {
            public string Ext { get; set; }
            public string Notes { get; set; }

            public UserNotes(string ext, string notes) { Ext = ext; Notes = notes; }
        }

        /// <summary>The presence an extension's user has set (IN, AWAY ...).</summary>
        public class UserStatus
        {
            public string Ext { get; set; }
            public string Name { get; set; }
            public string Status { get; set; }
            public string Notes { get; set; }
            public string ReturnDate { get; set; }

            public UserStatus(string ext, string name, string status, string notes, string returnDate) { Ext = ext; Name = name; Status = status; Notes = notes; ReturnDate = returnDate; }
        }

        /// <summary>A transfer started on a call and not yet completed.</summary>
        public class PendingClass
        {
            public string Channel { get; set; }
            public string Ext { get; set; }
            public string Name { get; set; }
        }

        public class cacheXMPP
        {
            public string Ext { get; set; }
            public string Email { get; set; }
            public string Upn { get; set; }
            public string Jid { get; set; }
            public string Presence { get; set; }
            public string Status { get; set; }

            public cacheXMPP(string ext, string email, string upn, string jid, string presence, string status)
            {
                Ext = ext; Email = email; Upn = upn; Jid = jid; Presence = presence; Status = status;
            }
        }

        public class cacheLync
        {
            public string Email { get; set; }
            public string Presence { get; set; }
            public string Status { get; set; }
            public string Note { get; set; }

            public cacheLync(string email, string presence, string status, string note) { Email = email; Presence = presence; Status = status; Note = note; }
        }

        /// <summary>A forward set on the server for an extension.</summary>
        public class cacheFWD
        {
            public string Fromext { get; set; }
            public string Toext { get; set; }
            public string Enddate { get; set; }

            public cacheFWD(string fromext, string toext, string enddate) { Fromext = fromext; Toext = toext; Enddate = enddate; }
        }
    }
}
