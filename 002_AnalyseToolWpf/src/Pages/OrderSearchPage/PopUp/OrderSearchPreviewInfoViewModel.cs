/*
 * Turns one OrderInfo row into display strings and a status brush for a search preview line. Dates
 * are formatted as yyyy-MM-dd HH:mm:ss, quantities become a total with a remaining count, and
 * lock, termination and online state choose the brush.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Services;
using System.Windows.Media;

namespace AnalyseToolWpf.Pages.OrderSearchPage.PopUp
{
    public class OrderSearchPreviewInfoViewModel
    {
        public string? Order { get; set; }

        public string? OrderId { get; set; }

        public string? OrderType { get; set; }

        public string? Material { get; set; }

        public string? MaterialVersion { get; set; }

        public string? MaterialType { get; set; }

        public string? MaterialGroup { get; set; }

        public string? Created { get; set; }

        public string? Updated { get; set; }

        public string? Terminated { get; set; }

        public string? QtyAll { get; set; }

        public string? LeftQty { get; set; }

        /// <summary>
        /// Shows the total with the remaining count in brackets, for example "100 (35)".
        /// </summary>
        public string? QtyString => $"{QtyAll} ({LeftQty})";

        public Brush OrderColorBrush { get; set; } = Brushes.LimeGreen;

        public bool IsTerminated => !string.IsNullOrEmpty(Terminated);

        public bool IsLocked { get; set; }

        public bool IsOnline { get; set; }

        public OrderSearchPreviewInfoViewModel() { }

        public OrderSearchPreviewInfoViewModel(OrderInfo orderInfo)
        {
            Order = orderInfo.Job;
            OrderId = orderInfo.OrderNumber;
            OrderType = orderInfo.JobType;
            Material = orderInfo.Material;
            MaterialGroup = orderInfo.MaterialGroup;
            MaterialType = orderInfo.MaterialType;
            MaterialVersion = orderInfo.MaterialVersion;
            Created = orderInfo.Created?.ToString("yyyy-MM-dd HH:mm:ss");
            Updated = orderInfo.Updated?.ToString("yyyy-MM-dd HH:mm:ss");
            Terminated = orderInfo.Terminated?.ToString("yyyy-MM-dd HH:mm:ss");
            // An empty, whitespace-only or "0" LockId counts as unlocked.
            IsLocked = !string.IsNullOrWhiteSpace(orderInfo.LockId) && orderInfo.LockId != "0";
            IsOnline = !orderInfo.IsHistory;

            QtyAll = orderInfo.QtyTotal.ToString();
            // Missing counts read as 0. For example, started 60, received 10 and removed 5 give 65
            // finished, so a total of 100 leaves 35. If finished exceeds the total, LeftQty shows
            // "0".
            int totalFinished = (orderInfo.QtyStarted ?? 0) + (orderInfo.QtyReceived ?? 0) - (orderInfo.QtyRemoved ?? 0);
            var qty = (orderInfo.QtyTotal - totalFinished);
            LeftQty = qty >= 0 ? qty.ToString() : "0";

            // Later assignments win, so the brush priority is locked, then terminated, then online
            // or history.
            if (IsOnline) OrderColorBrush = StatusColorHelper.GreenStatus;
            if (!IsOnline) OrderColorBrush = StatusColorHelper.YellowStatus;
            //被终止
            if (IsTerminated) OrderColorBrush = StatusColorHelper.OrangeStatus;
            //被锁定
            if (IsLocked) OrderColorBrush = StatusColorHelper.RedStatus;
        }
    }
}
