/*
 * A selectable tab with a display Name and a Key. IsSelected notifies through SetPropertyChanged,
 * but writing the public isSelected field directly bypasses that.
 */
namespace Crowd.Alerting.Models
{
    public class TabOption : BaseNotify
    {
        public bool isSelected;

        public string Name { get; set; }

        public string Key { get; set; }

        public bool IsSelected
        {
            get => isSelected;

            set => SetPropertyChanged(ref isSelected, value);
        }
    }
}
