namespace SYLEMEX.Mobile.Resources {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AlertString {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AlertString() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("SYLEMEX.Mobile.Resources.AlertString", typeof(AlertString).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CannotEnterServiceReport {
            get {
                return ResourceManager.GetString("CannotEnterServiceReport", resourceCulture);
            }
        }
        
        internal static string DataLoadFailed {
            get {
                return ResourceManager.GetString("DataLoadFailed", resourceCulture);
            }
        }
        
        internal static string DeficiencyFormRequired {
            get {
                return ResourceManager.GetString("DeficiencyFormRequired", resourceCulture);
            }
        }
        
        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        internal static string DeleteFile {
            get {
                return ResourceManager.GetString("DeleteFile", resourceCulture);
            }
        }
        
        internal static string DeleteMiscellaneousCharge {
            get {
                return ResourceManager.GetString("DeleteMiscellaneousCharge", resourceCulture);
            }
        }
        
        internal static string EntityDeleted {
            get {
                return ResourceManager.GetString("EntityDeleted", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string FileDeleted {
            get {
                return ResourceManager.GetString("FileDeleted", resourceCulture);
            }
        }
        
        internal static string FileDeleteError {
            get {
                return ResourceManager.GetString("FileDeleteError", resourceCulture);
            }
        }
        
        internal static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        internal static string FileUploadError {
            get {
                return ResourceManager.GetString("FileUploadError", resourceCulture);
            }
        }
        
        internal static string FileUploadSuccess {
            get {
                return ResourceManager.GetString("FileUploadSuccess", resourceCulture);
            }
        }
        
        internal static string ImageUploaded {
            get {
                return ResourceManager.GetString("ImageUploaded", resourceCulture);
            }
        }
        
        internal static string ImageUploadFailed {
            get {
                return ResourceManager.GetString("ImageUploadFailed", resourceCulture);
            }
        }
        
        internal static string IncorrectBodyOrderSubmit {
            get {
                return ResourceManager.GetString("IncorrectBodyOrderSubmit", resourceCulture);
            }
        }
        
        internal static string IncorrectSecurityCode {
            get {
                return ResourceManager.GetString("IncorrectSecurityCode", resourceCulture);
            }
        }
        
        internal static string InvalidTimeInTimeOutRangeError {
            get {
                return ResourceManager.GetString("InvalidTimeInTimeOutRangeError", resourceCulture);
            }
        }
        
        internal static string MiscChargeAmountError {
            get {
                return ResourceManager.GetString("MiscChargeAmountError", resourceCulture);
            }
        }
        
        internal static string MiscChargeApprovedByManager {
            get {
                return ResourceManager.GetString("MiscChargeApprovedByManager", resourceCulture);
            }
        }
        
        internal static string MiscChargeUnitError {
            get {
                return ResourceManager.GetString("MiscChargeUnitError", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string NoCamera {
            get {
                return ResourceManager.GetString("NoCamera", resourceCulture);
            }
        }
        
        internal static string NoCameraAvailable {
            get {
                return ResourceManager.GetString("NoCameraAvailable", resourceCulture);
            }
        }
        
        internal static string NoData {
            get {
                return ResourceManager.GetString("NoData", resourceCulture);
            }
        }
        
        internal static string NoDataAvailable {
            get {
                return ResourceManager.GetString("NoDataAvailable", resourceCulture);
            }
        }
        
        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        internal static string OrdersIncorrect {
            get {
                return ResourceManager.GetString("OrdersIncorrect", resourceCulture);
            }
        }
        
        internal static string OrderSubmitted {
            get {
                return ResourceManager.GetString("OrderSubmitted", resourceCulture);
            }
        }
        
        internal static string PermissionDenied {
            get {
                return ResourceManager.GetString("PermissionDenied", resourceCulture);
            }
        }
        
        internal static string PhotosNotSupported {
            get {
                return ResourceManager.GetString("PhotosNotSupported", resourceCulture);
            }
        }
        
        internal static string PhotosRequired {
            get {
                return ResourceManager.GetString("PhotosRequired", resourceCulture);
            }
        }
        
        internal static string QtyMustBeAtLeast1 {
            get {
                return ResourceManager.GetString("QtyMustBeAtLeast1", resourceCulture);
            }
        }
        
        internal static string ScanError {
            get {
                return ResourceManager.GetString("ScanError", resourceCulture);
            }
        }
        
        internal static string ServiceConfirmationSuccessfullyDeleted {
            get {
                return ResourceManager.GetString("ServiceConfirmationSuccessfullyDeleted", resourceCulture);
            }
        }
        
        internal static string ServiceConfirmedWithDate {
            get {
                return ResourceManager.GetString("ServiceConfirmedWithDate", resourceCulture);
            }
        }
        
        internal static string ServiceConfirmedWithoutDate {
            get {
                return ResourceManager.GetString("ServiceConfirmedWithoutDate", resourceCulture);
            }
        }
        
        internal static string ServiceReportDoesNotSaved {
            get {
                return ResourceManager.GetString("ServiceReportDoesNotSaved", resourceCulture);
            }
        }
        
        internal static string ServiceReportDoesNotSubmitted {
            get {
                return ResourceManager.GetString("ServiceReportDoesNotSubmitted", resourceCulture);
            }
        }
        
        internal static string ServiceReportDoesNotUnSubmitted {
            get {
                return ResourceManager.GetString("ServiceReportDoesNotUnSubmitted", resourceCulture);
            }
        }
        
        internal static string ServiceReportFetchError {
            get {
                return ResourceManager.GetString("ServiceReportFetchError", resourceCulture);
            }
        }
        
        internal static string ServiceReportSavedSuccessfully {
            get {
                return ResourceManager.GetString("ServiceReportSavedSuccessfully", resourceCulture);
            }
        }
        
        internal static string ServiceReportSubmittedSuccessfully {
            get {
                return ResourceManager.GetString("ServiceReportSubmittedSuccessfully", resourceCulture);
            }
        }
        
        internal static string ServiceReportUnSubmittedSuccessfully {
            get {
                return ResourceManager.GetString("ServiceReportUnSubmittedSuccessfully", resourceCulture);
            }
        }
        
        internal static string SignoffRequired {
            get {
                return ResourceManager.GetString("SignoffRequired", resourceCulture);
            }
        }
        
        internal static string SomethingWentWrong {
            get {
                return ResourceManager.GetString("SomethingWentWrong", resourceCulture);
            }
        }
        
        internal static string StoragePermissionDenied {
            get {
                return ResourceManager.GetString("StoragePermissionDenied", resourceCulture);
            }
        }
        
        internal static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        internal static string SuccessCreate {
            get {
                return ResourceManager.GetString("SuccessCreate", resourceCulture);
            }
        }
        
        internal static string SuccessUpdate {
            get {
                return ResourceManager.GetString("SuccessUpdate", resourceCulture);
            }
        }
        
        internal static string TimeInOutMust {
            get {
                return ResourceManager.GetString("TimeInOutMust", resourceCulture);
            }
        }
        
        internal static string UnansweredQuestion {
            get {
                return ResourceManager.GetString("UnansweredQuestion", resourceCulture);
            }
        }
        
        internal static string UPCRequired {
            get {
                return ResourceManager.GetString("UPCRequired", resourceCulture);
            }
        }
        
        internal static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
