// Stand-in for the Rg.Plugins.Popup package, used because NuGet here does not serve it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>Opens and closes popups.</summary>
    public interface IPopupNavigation
    {
        /// <summary>The open popups, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly IPopupNavigation _instance = new PopupNavigationImpl();

        public static IPopupNavigation Instance => _instance;
    }

    /// <summary>
    /// Keeps the popup stack. A pushed popup gets the application as its parent (as the platform
    /// does when it shows it), so alerts and application resources work from it; a popped one
    /// loses it.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        private readonly object _lock = new object();
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_lock)
                {
                    return _stack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            lock (_lock)
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("This popup is open already.");
                }

                _stack.Add(page);
            }

            page.Parent = Application.Current;
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (_lock)
            {
                if (_stack.Count == 0)
                {
                    throw new IndexOutOfRangeException("No popup is open.");
                }

                page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
            }

            page.Parent = null;
            return Task.CompletedTask;
        }

        public async Task PopAllAsync(bool animate = true)
        {
            lock (_lock)
            {
                if (_stack.Count == 0)
                {
                    throw new IndexOutOfRangeException("No popup is open.");
                }
            }

            while (PopupStack.Count > 0)
            {
                await PopAsync(animate);
            }
        }
    }
}
