/*
 * Pairs display text with a DateTime value.
 */
using System;

namespace SYLEMEX.Mobile.Models.Common
{
    public class ServiceReportTimeModel
    {
        public string Label { set; get; }
        public DateTime Value { set; get; }
    }

}
