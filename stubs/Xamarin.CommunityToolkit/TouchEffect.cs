// Stand-in for the Xamarin.CommunityToolkit package, used because NuGet here does not serve it.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// Touch gestures attached to any element. A long press on the element runs its
    /// LongPressCommand: the phone host's "longpress" command reads it with GetLongPressCommand.
    /// </summary>
    public static class TouchEffect
    {
        public static readonly BindableProperty LongPressCommandProperty = BindableProperty.CreateAttached(
            "LongPressCommand", typeof(ICommand), typeof(TouchEffect), null);

        public static ICommand GetLongPressCommand(BindableObject bindable)
        {
            return (ICommand)bindable.GetValue(LongPressCommandProperty);
        }

        public static void SetLongPressCommand(BindableObject bindable, ICommand value)
        {
            bindable.SetValue(LongPressCommandProperty, value);
        }
    }
}
