/*
 * Supplies the property-change notification that view models raise so bound views refresh;
 * CallerMemberName fills in the calling property's name automatically.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Coletor_Galdelia.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
