using Gamey.Settings;
using System.Windows;

namespace Gamey.UI
{
    public partial class App : Application
    {
    }
}
