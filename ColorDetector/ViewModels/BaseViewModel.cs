/*
 * Holds the bindable state that view models share: busy, tab-bar visibility, title and premium
 * flags. Each of these is backed by a field and set through SetProperty, which raises
 * PropertyChanged only when the value really changes. CheckIfPremium asks the session's billing
 * manager and writes the answer into PremiumPurchased when that task completes. Subclasses
 * override RefreshCanExecute to re-evaluate their commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ColorDetector.Models;
using ColorDetector.Services;
using Xamarin.Forms;

namespace ColorDetector.ViewModels
{
    public partial class BaseViewModel : INotifyPropertyChanged
    {
        bool isBusy = false;

        /// <summary>
        /// Resolved through DependencyService on every read; the instance is not kept in a field.
        /// </summary>
        public IDataStore<Item> DataStore => DependencyService.Get<IDataStore<Item>>();

        private bool isTabBarVisible = true;

        public bool IsTabBarVisible
        {
            get { return isTabBarVisible; }
            set { SetProperty(ref isTabBarVisible, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                SetProperty(ref isBusy, value);
            }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Starts as true, so PremiumPurchased reads true until CheckIfPremium or a purchase
        /// assigns it.
        /// </summary>
        bool premiumPurchased = true;
        public bool PremiumPurchased
        {
            get { return premiumPurchased; }
            set { SetProperty(ref premiumPurchased, value); }
        }

        public void CheckIfPremium()
        {
            // The assignment runs inside the continuation, on whatever thread the continuation is
            // scheduled on.
            Session.Instance.InAppBillingManager.CheckIfAlreadyPurchased().ContinueWith((t) =>
            {
                return PremiumPurchased = t.Result;
            });
        }

        /// <summary>
        /// The compiler fills propertyName with the calling property's name. When the values
        /// compare equal, it returns false and nothing is stored or raised. Otherwise onChanged
        /// runs before PropertyChanged fires.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }
            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);

            return true;
        }

        #region INotifyPropertyChanged
        public IPhotoLibrary mediaService = DependencyService.Get<IPhotoLibrary>();
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler to a local keeps the null check and the invoke on the same
            // delegate.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Empty hook that does nothing here; ColorDetectorViewModel overrides it to refresh its
        /// commands.
        /// </summary>
        public virtual void RefreshCanExecute()
        {
        }
    }
}
