// Stand-in for the Rg.Plugins.Popup package, used because NuGet here does not serve it.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    /// <summary>An animation a popup plays when it is pushed and popped.</summary>
    public interface IPopupAnimation
    {
    }

    /// <summary>Where a popup moves in from and out to.</summary>
    public enum MoveAnimationOptions
    {
        Center
    }

    /// <summary>
    /// Scales the popup in and out. The phone stand-in draws no frames, so the settings are only
    /// kept.
    /// </summary>
    public class ScaleAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public bool HasBackgroundAnimation { get; set; } = true;

        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;

        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;
    }
}
