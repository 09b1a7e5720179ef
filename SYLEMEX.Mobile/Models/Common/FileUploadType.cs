/*
 * Three upload categories, numbered 0 to 2 in declaration order.
 */
namespace SYLEMEX.Mobile.Models.Common
{
    public enum FileUploadType
    {
        UploadPictures,
        UploadDeficiencyForm,
        UploadSignOffForm,
    }
}
