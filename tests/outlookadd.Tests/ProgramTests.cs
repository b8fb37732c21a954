namespace outlookadd.Tests
{
    using System;
    using System.IO;
    using Xunit;

    // Runs the tool through its own entry point (no Outlook process here, so it starts the Outlook stand-in).
    public class ProgramTests
    {
        private static string Run(params string[] args)
        {
            var writer = new StringWriter();
            var old = Console.Out;
            Console.SetOut(writer);
            try { System.Reflection.Assembly.Load("outlookadd").EntryPoint.Invoke(null, new object[] { args }); }
            finally { Console.SetOut(old); }
            return writer.ToString();
        }

        [Fact]
        public void AddContact_TwoRuns_SaveAndShowEachContact()
        {
            Assert.Contains("Display contact Acme Ltd, business phone 0201 (saved", Run("Acme Ltd", "0201"));
            Assert.Contains("Display contact Beta GmbH, business phone 0302 (saved", Run("Beta GmbH", "0302"));
        }

        [Fact]
        public void Calendar_OpensSharedCalendarOfAddress()
        {
            var output = Run("CALENDAR", "jane.doe@example.com");
            Assert.Contains("Opening Calendar for jane.doe@example.com jane.doe@example.com", output);
            Assert.Contains("Display olFolderCalendar of jane.doe@example.com", output);
        }

        [Fact]
        public void NoArgument_PrintsMessage()
        {
            Assert.Equal("Please enter a numeric argument." + Environment.NewLine, Run());
        }
    }
}
