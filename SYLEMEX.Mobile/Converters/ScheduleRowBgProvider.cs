/*
 * Colors data grid rows: a Schedule with IsHighlighted gets light goldenrod yellow, and every
 * other item gets white. The row index is not used.
 */
using SYLEMEX.Mobile.Models.Domain;
using Xamarin.Forms;
using Xamarin.Forms.DataGrid;

namespace SYLEMEX.Mobile.Converters
{
    public class ScheduleRowBgProvider : IColorProvider
    {
        public Color GetColor(int rowIndex, object item)
        {
            if (item is Schedule row && row.IsHighlighted)
            {
                return Color.LightGoldenrodYellow;
            }

            return Color.White;
        }
    }
}
