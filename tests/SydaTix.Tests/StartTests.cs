using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

// The built program: WPF opens the page that App.xaml's StartupUri names from the compiled resources.
public class StartTests
{
    [Fact]
    public void TheStartAddressNamesACompiledPageOfTheBuiltProgram()
    {
        var bin = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var root = bin;
        while (!File.Exists(Path.Combine(root.FullName, "SydaTix.slnx"))) root = root.Parent;
        string app = Path.Combine(root.FullName, "002_SydaTix", "src", "App.xaml");
        string start = (string)XDocument.Load(app).Root.Attribute("StartupUri");
        string exe = Path.Combine(root.FullName, "002_SydaTix", "bin", bin.Parent.Name, bin.Name, "SydaTix.exe");
        using (var stream = Assembly.LoadFile(exe).GetManifestResourceStream("SydaTix.g.resources"))
        using (var reader = new ResourceReader(stream))
        {
            var names = reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToList();
            Assert.Contains(Path.ChangeExtension(start, ".baml").ToLowerInvariant(), names);
        }
    }
}
