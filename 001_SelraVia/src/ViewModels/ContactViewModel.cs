/*
 * Bindable item for one contact in a list: DisplayName, Number and Selected raise change
 * notifications, while Id is a plain property that does not.
 */
namespace SelraVia.ViewModels
{
    public class ContactViewModel : BaseViewModel
    {
        public string Id { get; set; }

        private string displayName;
        public string DisplayName
        {
            get => displayName;
            set => SetProperty(ref displayName, value);
        }

        private string number;
        public string Number
        {
            get => number;
            set => SetProperty(ref number, value);
        }

        private bool selected;
        public bool Selected
        {
            get => selected;
            set
            {
                // OnPropertyChanged is called even when SetProperty finds the value unchanged, so
                // every assignment to Selected notifies bindings.
                SetProperty(ref selected, value);
                OnPropertyChanged(nameof(Selected));
            }
        }

        public ContactViewModel()
        {
        }
    }
}
