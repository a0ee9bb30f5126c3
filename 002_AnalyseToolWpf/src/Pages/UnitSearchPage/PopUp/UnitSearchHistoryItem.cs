/*
 * One past unit search: the unit's id, its type, a description, the material and the search date.
 */
using System;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public class UnitSearchHistoryItem
    {
        public string UnitId { get; set; }
        public string UnitIdType { get; set; }
        public string Description { get; set; }
        public string Material { get; set; }
        public DateTime SrcDate { get; set; }
        /// <summary>
        /// The date is formatted on each read, e.g. "2024.03.05 14:07:09".
        /// </summary>
        public string SrcDateString => SrcDate.ToString("yyyy.MM.dd HH:mm:ss");
    }
}
