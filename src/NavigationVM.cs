/*
 * Switches which page is shown. Each of the six commands is wired in the constructor to its own
 * handler. That handler creates a new view object, sets its IsVisible to true and assigns it to
 * CurrentView, whose setter raises a change notification so anything bound to it can update. No
 * earlier view is kept or reused, so returning to a page always produces a fresh instance.
 */
using System.Windows.Input;
using Ixnenex.View;

namespace Ixnenex
{
    internal class NavigationVM : ViewModelBase
    {
        private object _currentView;
        public object CurrentView
        {
            get { return _currentView; }
            set
            {
                // The notification is raised on every assignment, even when the same object is
                // assigned again.
                _currentView = value;
                OnPropertyChanged(nameof(CurrentView));
            }
        }
        //Parancsok
        public ICommand AlapDocCommand { get; set; }
        public ICommand MerlegElemezCommand { get; set; }
        public ICommand JelentosKockCommand { get; set; }
        public ICommand LenyegessegCommand { get; set; }
        public ICommand LenyegKockCommand { get; set; }
        public ICommand MerVizsgCommand { get; set; }

        //Lapok megjelenítése
        private void AlapDoc(object obj) {
            AlapDoc vm = new AlapDoc();
            // IsVisible is set before the assignment below, so listeners to CurrentView already
            // see the view marked visible.
            vm.IsVisible = true;
            CurrentView = vm;
        }

        private void MerlegElemez(object obj) {
            MerlegElemzes vm = new MerlegElemzes();
            vm.IsVisible = true;
            CurrentView = vm;
        }
        private void JelentosDoc(object obj) {
            KockazatJelent vm = new KockazatJelent();
            vm.IsVisible = true;
            CurrentView = vm;
        }
        private void LenyegessegDoc(object obj) {
            Lenyegesseg vm = new Lenyegesseg();
            vm.IsVisible = true;
            CurrentView = vm;
        }
        private void LenyegKockDoc(object obj) {
            KockazatLenyeg vm = new KockazatLenyeg();
            vm.IsVisible = true;
            CurrentView = vm;
        }
        private void MerVizsgDoc(object obj)
        {
            MerlegVizsgal vm = new MerlegVizsgal();
            vm.IsVisible = true;
            CurrentView = vm;
        }

        public NavigationVM()
        {
            // Each command wraps exactly one handler, and null is passed as the second
            // RelayCommand argument for all six.
            AlapDocCommand = new RelayCommand(AlapDoc, null);
            MerlegElemezCommand = new RelayCommand(MerlegElemez, null);
            JelentosKockCommand= new RelayCommand(JelentosDoc, null);
            LenyegessegCommand = new RelayCommand(LenyegessegDoc, null);
            LenyegKockCommand = new RelayCommand(LenyegKockDoc, null);
            MerVizsgCommand = new RelayCommand(MerVizsgDoc, null);
        }
    }
}
