using System.Windows;

namespace Ixnenex
{
    /// <summary>
    /// Interaction logic for Beolvasas_Szamlak_Jel.xaml
    /// </summary>
    public partial class Beolvasas_Szamlak_Jel : Window
    {
    }
}
