/*
 * Maps an ApprovalStatus binding value to an image file name, one way only.
 */
using System;
using System.Globalization;
using SYLEMEX.Mobile.Models.ApiResponses.Enum;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    public class ApprovalStatusToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or not an ApprovalStatus.
            var status = (ApprovalStatus) value;
            switch (status)
            {
                case ApprovalStatus.ApprovedAutomatically:
                    return "thumbs_up_solid.png";
                case ApprovalStatus.ApprovedByManager:
                    return "thumbs_up_regular.png";
                case ApprovalStatus.RejectedByManager:
                    return "thumbs_down_regular.png";
                case ApprovalStatus.NotApprovedYet:
                    return "ban_solid.png";
                // AllCharges, AllApproved and any unnamed value give null.
                default:
                    return null;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack throws, so only source-to-target bindings can use this converter.
            throw new NotImplementedException();
        }
    }
}
