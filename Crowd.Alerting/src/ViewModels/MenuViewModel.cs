/*
 * Holds the left-menu entries as an observable collection that starts empty, so the bound menu
 * follows added items or a replaced collection.
 */
using Crowd.Alerting.Models;
using System.Collections.ObjectModel;

namespace Crowd.Alerting.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        private ObservableCollection<LeftMenuItem> menuItems = new ObservableCollection<LeftMenuItem>();
        public ObservableCollection<LeftMenuItem> MenuItems
        {
            get { return menuItems; }
            set { SetPropertyChanged(ref menuItems, value); }
        }

    }
}
