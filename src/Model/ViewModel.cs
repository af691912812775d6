using System.ComponentModel;

namespace Ixnenex.Model
{
    /// <summary>
    /// The windows' binding source: the font size chosen in the appearance settings.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        private double fontSize;

        public double FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FontSize)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
