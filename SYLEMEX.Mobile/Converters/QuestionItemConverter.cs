/*
 * Projects a non-empty sequence of QuestionListItem to a list of their ItemText strings. An empty
 * sequence or any other value gives null.
 */
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    public class QuestionItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable<QuestionListItem> questions && questions.Any())
            {
                // ToList builds the texts once, so the view gets a concrete list rather than a
                // deferred query.
                return questions.Select(x => x.ItemText).ToList();
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
