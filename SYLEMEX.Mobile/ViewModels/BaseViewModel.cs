/*
 * Gives view models shared plumbing: change notification through SetProperty, a busy flag, a
 * title, API and logger services, and a helper that reports faulted tasks. Subclasses assign their
 * bindable properties through SetProperty, which stores the value and raises PropertyChanged only
 * when it differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SYLEMEX.Mobile.Resources;
using SYLEMEX.Mobile.Services.Interface;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels
{
    public class BaseViewModel<V> : INotifyPropertyChanged
    {
        private bool isBusy;
        private string title = string.Empty;

        /// <summary>
        /// Both services are resolved from DependencyService on each access, not cached.
        /// </summary>
        public IApiAccessService AppApiAccessService => DependencyService.Get<IApiAccessService>();

        protected ILoggerService Logger => DependencyService.Get<ILoggerService>();

        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Logs the fault of a finished task and tells the user on the main thread, as the catch
        /// blocks of the loads do; a task that did not fault is left alone.
        /// </summary>
        protected void ShowFault(Task task)
        {
            if (!task.IsFaulted)
                return;

            // Exception is an AggregateException, and GetBaseException unwraps it to the innermost
            // exception so the log shows the real cause.
            Logger.LogException(task.Exception.GetBaseException(), AlertString.SomethingWentWrong);
            Device.BeginInvokeOnMainThread(() => Application.Current.MainPage.DisplayAlert(AlertString.Error, AlertString.SomethingWentWrong, AlertString.Ok));
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            // An equal value, by default equality, returns false and raises nothing, so setting
            // the same value again causes no UI update.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // onChanged runs after the store and before the event, so listeners see any state it
            // updates.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copied to a local so a handler removed between the check and the call can't leave a
            // null delegate to invoke.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
