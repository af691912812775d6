using System.Runtime.CompilerServices;
using Ixnenex.ViewModel;
using Ixnenex.Model;
using System.Windows;
namespace Ixnenex.ViewModel
{
    internal partial class KockazatJelentVM : System.ComponentModel.INotifyPropertyChanged
    {
    }
}
