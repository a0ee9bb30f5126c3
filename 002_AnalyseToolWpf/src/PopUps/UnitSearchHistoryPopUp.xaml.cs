/*
 * Holds the data of a unit info view model together with its SrcDate timestamp, and exposes that
 * timestamp as a fixed-format string for display in a unit search history list.
 */
using AnalyseToolWpf.ViewModels.Joints;
using AnalyseToolWpf.ViewModels;
using SessionManager;
using System;
using System.Windows;
using System.Windows.Controls;
using AnalyseToolWpf.ViewModels.ExtensionList;
using AnalyseToolPluginContracts;
using AnalyseToolWpf.Properties;
using AnalyseToolWpf.ViewModels.Joints.Commands;
using AnalyseToolWpf.ViewModels.Pages;
using AnalyseToolWpf.ViewModels.Popup;
using AnalyseToolWpf.ViewModels.Popup.UnitSearch;
using AnalyseToolWpf.ViewModels.Tabs;

namespace AnalyseToolWpf.PopUps
{
    public class UnitSearchHistoryUnitViewModel
    {
        public UnitInfoViewModel UnitInfo { get; set; }//枠や表示オブジェクトをもたず中のデータだけ持つ
        public DateTime SrcDate { get; set; }

        /// <summary>
        /// HH is the 24-hour clock, so an afternoon hour shows as 14, not 2.
        /// </summary>
        public string SrcDateString => SrcDate.ToString("yyyy.MM.dd HH:mm:ss");
    }
}
