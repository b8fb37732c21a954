// Stand-in for Microsoft.Office.Interop.Outlook: replaces the Outlook host, which cannot be had here.
// A plain in-process "Outlook" with only the members the outlookadd tool calls: saved items stay in
// memory for the life of the process, and Display prints what Outlook would show.
namespace Microsoft.Office.Interop.Outlook
{
    using System;
    using System.Collections.Generic;

    public enum OlItemType { olContactItem = 2 }

    public enum OlDefaultFolders { olFolderCalendar = 9 }

    public class Application
    {
        // The in-memory store shared by every instance in this process.
        internal static readonly List<ContactItem> Contacts = new List<ContactItem>();

        public NameSpace Session { get; } = new NameSpace();

        public NameSpace GetNamespace(string Type) { return Session; }

        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType != OlItemType.olContactItem) throw new ArgumentException("Item type not supported: " + ItemType);
            return new ContactItem();
        }
    }

    public class NameSpace
    {
        // The stand-in is logged on to an Exchange account.
        public Recipient CurrentUser { get; } = new Recipient(Environment.UserName) { AddressEntry = new AddressEntry { Type = "EX" } };

        public void Logon(object Profile, object Password, object ShowDialog, object NewSession) { }

        public Recipient CreateRecipient(string RecipientName) { return new Recipient(RecipientName); }

        public Folder GetSharedDefaultFolder(Recipient Recipient, OlDefaultFolders FolderType)
        {
            if (!Recipient.Resolved) throw new InvalidOperationException("The recipient is not resolved.");
            return new Folder(FolderType, Recipient);
        }
    }

    public class Recipient
    {
        public Recipient(string name) { Name = name; }

        public string Name { get; }
        public string Address { get; private set; }
        public bool Resolved { get; private set; }
        public AddressEntry AddressEntry { get; internal set; }

        // Resolves an SMTP address (local part @ domain) against the address book.
        public bool Resolve()
        {
            int at = Name.IndexOf('@');
            Resolved = at > 0 && at < Name.Length - 1;
            if (Resolved) { Address = Name; AddressEntry = new AddressEntry { Type = "SMTP" }; }
            return Resolved;
        }
    }

    public class AddressEntry
    {
        public string Type { get; internal set; }
    }

    public class Folder
    {
        private readonly OlDefaultFolders type;
        private readonly Recipient owner;

        internal Folder(OlDefaultFolders type, Recipient owner) { this.type = type; this.owner = owner; }

        public void Display() { Console.WriteLine("[Outlook] Display " + type + " of " + owner.Address); }
    }

    public class ContactItem
    {
        public string CompanyName { get; set; }
        public string BusinessTelephoneNumber { get; set; }

        public void Save()
        {
            if (!Application.Contacts.Contains(this)) Application.Contacts.Add(this);
        }

        public void Display(object Modal)
        {
            Console.WriteLine("[Outlook] Display contact " + CompanyName + ", business phone " + BusinessTelephoneNumber
                + (Application.Contacts.Contains(this) ? " (saved, " + Application.Contacts.Count + " in contacts)" : " (not saved)"));
        }
    }
}
