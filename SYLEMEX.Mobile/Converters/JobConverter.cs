/*
 * Turns a non-empty sequence of CompletedServicesModel into a list of JobWrapper items for
 * display, headed by a blank entry. An empty sequence, null or any other type converts to null.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    public class JobConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<CompletedServicesModel> jobs && jobs.Any())
            {
                // The first item has no job and empty text, so it is a blank choice at index 0,
                // ahead of the real jobs.
                var jobItems = new List<JobWrapper>
                {
                    new JobWrapper
                    {
                        OriginalJob = null,
                        DisplayText = ""
                    }
                };
            
                // Each job shows as "JobNumber - Description". For example, job 1042 with
                // description Repair gives "1042 - Repair".
                jobItems.AddRange(jobs.Select(x => new JobWrapper
                {
                    OriginalJob = x,
                    DisplayText = x.JobNumber + " - " + x.Description
                }));
                
                return jobItems.ToList();
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
