/*
 * Adds an Outlook contact or opens another user's shared calendar, depending on the command-line
 * arguments. Main sends the first argument "CALENDAR" to DisplayCalendar and any other first
 * argument to AddContact. Both helpers reuse a running Outlook instance if there is one. Otherwise
 * they start Outlook and log on to MAPI before touching items or the session.
 */
namespace outlookadd
{
    using System;
    using System.Linq;
    using System.Diagnostics;
    using System.Reflection;
    using Microsoft.Office.Interop.Outlook;
    using System.Runtime.InteropServices;
    using Application = Microsoft.Office.Interop.Outlook.Application;
    using Exception = System.Exception;

    class Program
    {
        static void Main(string[] args)
        {
            // Both modes need two arguments. With fewer, only a message is printed and the exit
            // code stays at its default of 0.
            if (args.Length < 2)
            {
                Console.WriteLine("Please enter a numeric argument.");
                return;
            }

            // The match is exact and case-sensitive, so "calendar" would be added as a contact
            // name.
            if (args[0] == "CALENDAR")
            {
                DisplayCalendar(args[1]);
                return;
            }
            
            // The first argument becomes the contact's CompanyName and the second its business
            // phone number.
            AddContact(args[0], args[1]);
        }

        private static void AddContact(string name, string number)
        {
            Microsoft.Office.Interop.Outlook.Application app = null;

            // A process named OUTLOOK means an instance is already registered, so it is attached
            // to instead of being started a second time.
            if (Process.GetProcessesByName("OUTLOOK").Count() > 0)
            {
                app = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
            }
            else
            {
                app = new Application();
                Microsoft.Office.Interop.Outlook.NameSpace nameSpace = app.GetNamespace("MAPI");
                // Logs on with an empty profile name and password and leaves the remaining two
                // options at their defaults through Missing.Value.
                nameSpace.Logon("", "", Missing.Value, Missing.Value);
                nameSpace = null;
            }

            ContactItem contactItem = (ContactItem)app.CreateItem(OlItemType.olContactItem);
            try
            {
                contactItem.CompanyName = name;
                contactItem.BusinessTelephoneNumber =  number;
                contactItem.Save();
                // Display(true) is modal, so the program blocks until the contact window is
                // closed.
                contactItem.Display(true);
            }
            catch (Exception ex)
            {
                Console.WriteLine("The contact could not be added. " + ex.Message);
                // Sets a non-zero exit code so callers can detect the failure, while the process
                // still ends normally.
                Environment.ExitCode = 1;
            }
        }
        private static void DisplayCalendar(string email)
        {
            Microsoft.Office.Interop.Outlook.Application app = null;

            if (Process.GetProcessesByName("OUTLOOK").Count() > 0)
            {
                app = Marshal.GetActiveObject("Outlook.Application") as Microsoft.Office.Interop.Outlook.Application;
            }
            else
            {
                app = new Application();
                Microsoft.Office.Interop.Outlook.NameSpace nameSpace = app.GetNamespace("MAPI");
                nameSpace.Logon("", "", Missing.Value, Missing.Value);
                nameSpace = null;
            }


            // If logged in via an Exchange account, continue:
            // ------------------------------------------------
            AddressEntry activeExchangeUser = app.Session.CurrentUser.AddressEntry;
            // Exceptions from reading the entry type, CreateRecipient or Resolve are swallowed by
            // the empty outer catch, with no output.
            try
            {
                // Only Exchange ("EX") address entries continue. Other account types end silently.
                if (activeExchangeUser.Type == "EX")
                {
                    // Resolve user and open their shared calendar:
                    Recipient otherUser = app.Session.CreateRecipient(email);
                    // If the address cannot be resolved against the address book, the method ends
                    // without a message.
                    if (otherUser.Resolve())
                    {
                        try
                        {
                            Console.WriteLine("Opening Calendar for " + otherUser.Name + " " + otherUser.Address);
                            Folder otherCalendar = (app.Session.GetSharedDefaultFolder(otherUser,
                                Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderCalendar)) as Folder;
                            otherCalendar.Display();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("The users (" + email + ") calendar cannot be opened. " + ex.Message + "  Press ENTER to exit.");
                            // Waits for Enter so the error stays visible before the process exits.
                            System.Console.ReadLine();
                        }
                    }
                }
            }
            catch { }
        }

    }
}
