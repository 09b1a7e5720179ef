/*
 * Collects facts about the device and app: OS version, maker, model, screen height, width and
 * density, app version and time zone. ClientType defaults to "Mobile" unless it is overwritten.
 */
namespace SYLEMEX.Mobile.Models.Common
{
    public class DeviceInfoModel
    {
        public string OSVersion { get; set; }
        public string Manufacturer { get; set; }
        public string Name { get; set; }
        public string Idiom { get; set; }
        public string Model { get; set; }
        public string Platform { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double Density { get; set; }
        public string AppVersion { get; set; }
        public string ClientType { get; set; } = "Mobile";
        public string TimeZone { get; set; }
    }

}
