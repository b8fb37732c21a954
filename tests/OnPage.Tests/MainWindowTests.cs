using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows;
using OnPage;
using OnPageServer;
using Xunit;

public class MainWindowTests
{
    // Opens the window as the program does (Loaded signs in off the UI thread) and waits for the sign-in.
    private static MainWindow Open(PagingServer server, string password)
    {
        MainWindow w = new MainWindow("ops", password, "4711", "Front Desk") { _ServiceURL = server.Url };
        Call(w, "Window_Loaded");
        Stopwatch sw = Stopwatch.StartNew();
        while (w._Token == "Failed" && sw.ElapsedMilliseconds < 10000)
            Thread.Sleep(20);
        return w;
    }

    private static void Call(MainWindow w, string handler) =>
        typeof(MainWindow).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w, new object[] { null, new RoutedEventArgs() });

    [Fact]
    public void SignsInThenSendsThePageAsTyped()
    {
        using (PagingServer server = new PagingServer("ops", "s3cret"))
        {
            MainWindow w = Open(server, "s3cret");
            Assert.NotEqual("False", w._Token);
            Assert.Equal("\"page\"", w._Permissions);
            w.subjTXT.Text = "Call \"Bob\"";
            w.msgText.Text = "Line 1\r\nC:\\temp";
            Call(w, "sendButton_Click");

            var page = Assert.Single(server.Pages);
            Assert.Equal("Call \"Bob\"", (string)page["subject"]);
            Assert.Equal("Line 1\r\nC:\\temp", (string)page["body"]);
            Assert.Equal("LOW", (string)page["priority"]);
            Assert.Equal("Front Desk", (string)page["from"]);
            Assert.Equal("4711", (string)Assert.Single(page["recipients"]));
            Assert.Equal("MESSAGE SENT SUCCESSFULLY", MessageBox.Shown[MessageBox.Shown.Count - 1]);
        }
    }

    [Fact]
    public void SendRightAfterOpeningWaitsForSignIn()
    {
        using (PagingServer server = new PagingServer("ops", "s3cret"))
        {
            MainWindow w = new MainWindow("ops", "s3cret", "4711", "Front Desk") { _ServiceURL = server.Url };
            Call(w, "Window_Loaded");
            w.subjTXT.Text = "hello";
            Call(w, "sendButton_Click");

            Assert.Equal("hello", (string)Assert.Single(server.Pages)["subject"]);
        }
    }

    [Fact]
    public void RefusedSignInSendsNothing()
    {
        using (PagingServer server = new PagingServer("ops", "s3cret"))
        {
            MainWindow w = Open(server, "wrong");
            Assert.Equal("False", w._Token);
            w.subjTXT.Text = "hello";
            Call(w, "sendButton_Click");

            Assert.Empty(server.Pages);
            Assert.Equal("MESSAGE SEND FAILED!", MessageBox.Shown[MessageBox.Shown.Count - 1]);
        }
    }
}
