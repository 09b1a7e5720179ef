/*
 * Contract for a service with a single call that restores camera settings.
 */
namespace SYLEMEX.Mobile.Service.Interface
{
    public interface IAVCaptureDeviceService
    {
        void RestoreCameraSettings();
    }
}
