/*
 * View model for a comment popup. Save copies the bound Comment into ReportDetail.Comments and
 * closes the popup, while Cancel closes it and leaves the report detail unchanged.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Resources;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.ViewModels.Popup
{
    public class CommentEntryPopup : BaseViewModel<Views.Popup.CommentEntryPopUp>
    {
        private string _comment;
        public ServiceReportDetail ReportDetail { get; set; }
        public string Comment {
            get => _comment;
            set {
                SetProperty(ref _comment, value);
            }
        }

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }

        public CommentEntryPopup()
        {
            Title = "Comment";
            SaveCommand = new Command(Save);
            CancelCommand = new Command(Cancel);
        }

        async void Cancel()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        async void Save()
        {
            // ReportDetail must be assigned before Save runs; otherwise this throws
            // NullReferenceException inside an async void method.
            ReportDetail.Comments = Comment;

            await PopupNavigation.Instance.PopAsync();
        }
    }
}
