/*
 * Central string constants, grouped into nested classes. They cover HTTP content-type and header
 * values, service status labels, page titles, date formats, image name prefixes, role names,
 * storage keys, scanner setting keys, and miscellaneous charge labels and names. Because these are
 * const, their values are copied into calling code at compile time, so any other assembly that
 * uses them must be rebuilt after a change.
 */
using SYLEMEX.Mobile.Resources;

namespace SYLEMEX.Mobile.Models.Common
{
    public static class Literal
    {
        /// <summary>
        /// These are the standard JSON media type, the Authorization header name and the Bearer
        /// scheme word. They must match HTTP usage exactly.
        /// </summary>
        public const string ContentTypeJson = "application/json";
        public const string Authorization = "Authorization";
        public const string Bearer = "Bearer";
        public const string Services = "Services";
        public const string ComingDue48Hours = "Coming due in 48 hours";
        public const string Unconfirmed = "Unconfirmed";
        public const string ConfirmedWithoutDate = "Confirmed without date";
        public const string SavedButNotSubmitted = "Saved but not Submitted";
        public const string SYLEMEX = "SYLEMEX";
        public const string Username = "Username";
        public const string DEV = "DEV";
        public const string UAT = "UAT";
        public const string Submit = "Submit";
        public const string UnSubmit = "UnSubmit";
        public const string TextAnswer = "Text Answer";
        public const string ToBeConfirmed = "To be Confirmed";
        public const string NoDate = "No Date";
        /// <summary>
        /// Same text as Data.FormatYearMonthDay. The two are separate constants, so changing one
        /// does not change the other.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd";
        /// <summary>
        /// nameof makes the value the identifier itself, here "JobFiles", so renaming the constant
        /// also changes the stored string.
        /// </summary>
        public const string JobFiles = nameof(JobFiles);
        public const string ScannerConfig = nameof(ScannerConfig);

        /// <summary>
        /// Page titles as fixed English text. InvoicePreview is the only one that needs formatting.
        /// </summary>
        public class Title
        {
            public const string ServiceReport = "Service Report";
            public const string Comment = "Comment";
            public const string SecurityCode = "Security code";
            public const string ServiceConfirmation = "Service Confirmation";
            public const string About = "About";
            public const string Dashboard = "Dashboard";
            public const string LoginToSYLEMEX = "Login to SYLEMEX";
            public const string MySchedule = "My Schedule";
            public const string ServiceInfo = "Service Info";
            public const string MiscChargeAddEdit = "Add/Edit Misc Charge";
            public const string Orders = "Orders";
            public const string OrderEntry = "Inventory Scan (no Layout)";
            public const string FileManagement = "File Management";
            public const string ScannerConfigs = "Scanner settings";
            public const string Charges = "Charges";
            public const string PreliminaryPreview = "Invoice (Preliminary)";
            /// <summary>
            /// Holds a {0} placeholder, so it must go through string.Format. For example,
            /// formatting with 1042 gives "Invoice #1042".
            /// </summary>
            public const string InvoicePreview = "Invoice #{0}";
            public const string Invoices = "Invoices";
        }

        /// <summary>
        /// Prefixes for image names. Each ends with an underscore, so "DF_" plus "photo.jpg" gives
        /// "DF_photo.jpg".
        /// </summary>
        public class ImagePrefix
        {
            public const string DeficiencyForm = "DF_";
            public const string SignOffOrder = "SOF_";
        }

        public class Data
        {
            /// <summary>
            /// Takes two placeholders. Formatting "Jan 01" and "Jan 07" (as produced by
            /// FormatMonthDay under an English culture) gives "Jan 01 to Jan 07".
            /// </summary>
            public const string DateFilter = "{0} to {1}";
            public const string FormatYearMonthDay = "yyyy-MM-dd";
            public const string FormatMonthDay = "MMM dd";
            /// <summary>
            /// The day and AM/PM labels are fixed English text and do not follow the device
            /// culture.
            /// </summary>
            public const string Mon = "Mon";
            public const string Tue = "Tue";
            public const string Wed = "Wed";
            public const string Thu = "Thu";
            public const string Fri = "Fri";
            public const string Sat = "Sat";
            public const string Sun = "Sun";
            public const string AM = "AM";
            public const string PM = "PM";
        }

        public class Role
        {
            public const string Admin = "Admin";
            public const string AccountManager = "AccountManager";
        }

        /// <summary>
        /// Storage keys built with nameof, so each value equals its identifier and a rename changes
        /// the key string.
        /// </summary>
        public class Storage
        {
            public const string Folder = nameof(Folder);
            public const string ScheduleRequest = nameof(ScheduleRequest);
        }

        /// <summary>
        /// Scanner option keys, each built with nameof. Renaming a constant changes its value, so
        /// anything stored under the old key would no longer match.
        /// </summary>
        public class ScannerConfigLiterals
        {
            public const string TryHarder = nameof(TryHarder);
            public const string PureBarcode = nameof(PureBarcode);
            public const string UseCode39ExtendedMode = nameof(UseCode39ExtendedMode);
            public const string AssumeGS1 = nameof(AssumeGS1);
            public const string UseNativeScanning = nameof(UseNativeScanning);
            public const string DisableAutofocus = nameof(DisableAutofocus);
            public const string DelayBetweenContinuousScans = nameof(DelayBetweenContinuousScans);

            public const string DelayBetweenAnalyzingFrames = nameof(DelayBetweenAnalyzingFrames);

            public const string InitialDelayBeforeAnalyzingFrames = nameof(InitialDelayBeforeAnalyzingFrames);
        }

        /// <summary>
        /// Charge type labels contain spaces and are written out as literals, unlike the charge
        /// names below, which come from nameof.
        /// </summary>
        public class MiscChargeTypeNameLiterals
        {
            public const string KmOnly = "Km Only";
            public const string TimeOnly = "Time Only";
            public const string FlatRate = "Flat Rate";
            public const string Continuity = "Continuity";
        }

        public class MiscChargeNameLiterals
        {
            public const string Travel = nameof(Travel);
            public const string Other = nameof(Other);
            public const string Parking = nameof(Parking);
            public const string Printing = nameof(Printing);
        }
    }


}
