/*
 * Builds the cell content for Hours, Rate and Amount values: each template class creates a Span
 * bound to that property of its binding context, runs it through a converter found by resource
 * key, and wraps it in a padded Label. FindResource searches the template's parentValues before
 * the application resources, so parentValues must be set, and non-null, before LoadDataTemplate is
 * called.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Views
{
    public partial class PreliminaryPreviewPopUp : ContentPage
    {
        private static object FindResource(object[] parents, string key)
        {
            // Parents are checked in array order, so a key on an earlier element wins over the
            // same key on a later one; entries that are not VisualElements are skipped.
            foreach (var parent in parents)
            {
                if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                    return value;
            }

            // Reached only when no parent holds the key.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue;

            // A missing key throws here, when the template loads, instead of producing a binding
            // with a null converter.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        private static Label CreateCellLabel(Span span)
        {
            var formattedText = new FormattedString();
            formattedText.Spans.Add(span);
            return new Label
            {
                Padding = new Thickness(5),
                FormattedText = formattedText
            };
        }

        private sealed partial class HoursCellTemplate
        {
            internal object[] parentValues;
            internal PreliminaryPreviewPopUp root;

            internal object LoadDataTemplate()
            {
                var span = new Span();
                // Hours passes no converter parameter, unlike Rate and Amount, so the converter
                // receives null as its parameter.
                span.SetBinding(Span.TextProperty, new Binding("Hours",
                    converter: (IValueConverter)FindResource(parentValues, "DecimalRoundConverter")));
                return CreateCellLabel(span);
            }
        }

        private sealed class RateCellTemplate
        {
            internal object[] parentValues;
            internal PreliminaryPreviewPopUp root;

            internal object LoadDataTemplate()
            {
                var span = new Span();
                // Both resources are looked up again on every LoadDataTemplate call, and each call
                // returns a new Span and Label.
                span.SetBinding(Span.TextProperty, new Binding("Rate",
                    converter: (IValueConverter)FindResource(parentValues, "DecimalRoundConverter"),
                    converterParameter: FindResource(parentValues, "FalseValue")));
                return CreateCellLabel(span);
            }
        }

        private sealed class AmountCellTemplate
        {
            internal object[] parentValues;
            internal PreliminaryPreviewPopUp root;

            internal object LoadDataTemplate()
            {
                var span = new Span();
                span.SetBinding(Span.TextProperty, new Binding("Amount",
                    converter: (IValueConverter)FindResource(parentValues, "DecimalRoundConverter"),
                    converterParameter: FindResource(parentValues, "FalseValue")));
                return CreateCellLabel(span);
            }
        }
    }
}
