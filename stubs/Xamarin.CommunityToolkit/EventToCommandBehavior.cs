// Stand-in for the Xamarin.CommunityToolkit package, used because NuGet here does not serve it.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// Runs Command when the element raises the event named EventName. The behavior takes its
    /// element's binding context, so Command can be bound to the page's view model.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        private static readonly MethodInfo _onEventRaisedMethod =
            typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEventRaised));

        private EventInfo _event;
        private Delegate _handler;

        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;

            if (string.IsNullOrEmpty(EventName))
            {
                return;
            }

            _event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{nameof(EventToCommandBehavior)}: no event named {EventName} on {bindable.GetType().Name}");
            _handler = _onEventRaisedMethod.CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            if (_event != null)
            {
                _event.RemoveEventHandler(bindable, _handler);
                _event = null;
                _handler = null;
            }

            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        // Like the toolkit's, the command gets no parameter: neither CommandParameter nor an event
        // args converter is set in the app.
        private void OnEventRaised(object sender, object eventArgs)
        {
            var command = Command;
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
