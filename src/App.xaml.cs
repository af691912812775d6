using System.Windows;

namespace Ixnenex
{
    public partial class App : Application
    {
    }
}
