using System.Collections.ObjectModel;
using Crowd.Alerting.Controls;

namespace Crowd.Alerting.ViewModels
{
    /// <summary>
    /// The function panel on the map: the function buttons and the centre button.
    /// </summary>
    public class FunctionPanelViewModel : BaseViewModel
    {
        bool centerButtonVisible;
        public bool CenterButtonVisible
        {
            get { return centerButtonVisible; }
            set { SetPropertyChanged(ref centerButtonVisible, value); }
        }

        ObservableCollection<FunctionItem> functionList;
        public ObservableCollection<FunctionItem> FunctionList
        {
            get { return functionList; }
            set { SetPropertyChanged(ref functionList, value); }
        }
    }
}
