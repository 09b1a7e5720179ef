/*
 * Builds the cell templates for the preview page's columns. Each template's factory makes a padded
 * Label holding one bound Span: dates are shown as day and short month, and decimals go through a
 * converter looked up by key. Lookups run each time a cell is created, checking page resources
 * before application resources.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SYLEMEX.Mobile.Services;
using SYLEMEX.Mobile.ViewModels;

namespace SYLEMEX.Mobile.Views
{
    public partial class PreliminaryPreviewPopUp : ContentPage
    {
        /// <summary>
        /// Each access to these properties builds a new DataTemplate.
        /// </summary>
        private DataTemplate DateEnteredTemplate => CreateDateTemplate("DateEntered");

        private DataTemplate HoursTemplate => CreateDecimalTemplate("Hours", false);

        private DataTemplate RateTemplate => CreateDecimalTemplate("Rate", true);

        private DataTemplate AmountTemplate => CreateDecimalTemplate("Amount", true);

        private DataTemplate DateIssuedTemplate => CreateDateTemplate("DateIssued");

        private DataTemplate CreateDateTemplate(string path)
        {
            return new DataTemplate(() =>
            {
                var span = new Span();
                // For example, 5 March displays as "5 Mar", with the month name taken from the
                // current culture.
                span.SetBinding(Span.TextProperty, new Binding(path, stringFormat: "{0:d MMM}"));
                return CreateLabel(span);
            });
        }

        private DataTemplate CreateDecimalTemplate(string path, bool useFalseParameter)
        {
            return new DataTemplate(() =>
            {
                // If the key is not found, FindResource returns null, and the binding runs without
                // a converter.
                var converter = (IValueConverter)FindResource("DecimalRoundConverter");
                // Only Rate and Amount pass the "FalseValue" resource; Hours passes null.
                var parameter = useFalseParameter ? FindResource("FalseValue") : null;

                var span = new Span();
                span.SetBinding(Span.TextProperty, new Binding(path, converter: converter, converterParameter: parameter));
                return CreateLabel(span);
            });
        }

        private static Label CreateLabel(Span span)
        {
            var formattedText = new FormattedString();
            formattedText.Spans.Add(span);

            return new Label
            {
                Padding = new Thickness(5),
                FormattedText = formattedText
            };
        }

        private object FindResource(string key)
        {
            // Page resources take priority over application resources that use the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
