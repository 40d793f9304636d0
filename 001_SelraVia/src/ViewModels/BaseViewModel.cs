/*
 * Base class for the view models: keeps IsBusy and Title and raises PropertyChanged through
 * SetProperty, the helper that subclass setters use so bindings refresh only on real changes.
 */
using SelraVia.IServices;
using SelraVia.Services.General;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SelraVia.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy = false;
        private string title = string.Empty;

        protected static readonly IDialogService DialogService = new DialogService();

        public BaseViewModel() { }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Returns false without notifying when the value equals the stored one under
        /// EqualityComparer&lt;T&gt;.Default. Otherwise it stores the value, runs onChanged, then
        /// raises PropertyChanged, so the callback already sees the new value.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
