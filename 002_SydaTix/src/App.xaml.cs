using System.Windows;

namespace SydaTix
{
    public partial class App : Application
    {
    }
}
