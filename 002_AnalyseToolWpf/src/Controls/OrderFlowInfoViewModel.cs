/*
 * Holds the display data for one step shown as a FlowDiagram node. The constructor that takes an
 * order step copies the step's name, equipment, id, its start and yield totals (as text) and its
 * optional flag. It then derives an icon from keywords in the step name. MouseHover raises a
 * change notification so bound templates can react to the hover flag the diagram sets; the other
 * properties are plain auto-properties.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Workers;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Controls
{
    public class OrderFlowInfoViewModel : ViewModelBase
    {
        public string StepName { get; set; }
        public string WorkCenter { get; set; }
        public string StepId { get; set; }
        public string StartedCount { get; set; }
        public string FinishedCount { get; set; }

        public PackIconKind LineIcon { get; set; }

        private bool _mouseHover = false;
        /// <summary>
        /// Raises OnPropertyChanged on every set, even when the value is unchanged. FlowDiagram
        /// sets it on mouse enter and leave.
        /// </summary>
        public bool MouseHover
        {
            get => _mouseHover;
            set
            {
                _mouseHover = value;
                OnPropertyChanged(nameof(MouseHover));
            }
        }
        /// <summary>
        /// FlowDiagram clears this on every node and then sets it on the clicked one. Unlike
        /// MouseHover, it raises no change notification.
        /// </summary>
        public bool Selected { get; set; }
        /// <summary>
        /// Copied from the step's optional flag.
        /// </summary>
        public bool IsVirtual { get; set; }

        /// <summary>
        /// Leaves every string null and skips icon selection; the FlowDiagram sample nodes use this
        /// constructor.
        /// </summary>
        public OrderFlowInfoViewModel()
        {

        }
        /// <summary>
        /// step and its StepName must be non-null, because AutoLineIcon calls Contains on StepName
        /// and would throw NullReferenceException. The quantities are stored as the text from
        /// ToString.
        /// </summary>
        public OrderFlowInfoViewModel(AnalyseToolQueryExtension.Objects.OrderStep step)
        {
            StepName = step.StepName;
            WorkCenter = step.Equipment;
            StepId = step.StepId;
            StartedCount = step.QtyStartTotal.ToString();
            FinishedCount = step.QtyYieldTotal.ToString();
            IsVirtual = step.IsOptionalStep;

            AutoLineIcon();
        }

        /// <summary>
        /// Takes the icon from the first keyword test that matches, checked in a fixed order. Each
        /// test is a case-insensitive substring search anywhere in StepName, so short keywords such
        /// as EOL, ICT or MES also match inside longer words. Because earlier tests win, "Pressfit
        /// Assembly" hits Assembly before Press and gets Tools. A name that matches no test gets
        /// RobotIndustrial.
        /// </summary>
        private void AutoLineIcon()
        {
            if (StepName.Contains("Analyse", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Analysis", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Analyzis", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.DeathStarVariant;
            }
            else if (StepName.Contains("Packing", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.PackageVariant;
            }
            else if (StepName.Contains("Backflush", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.DatabaseSync;
            }
            else if (StepName.Contains("EOL", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("TLC", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.DesktopClassic;
            }
            else if (StepName.Contains("Screwing", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.ScrewMachineFlatTop;
            }
            else if (StepName.Contains("AOI", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("PinCheck", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Pin Check", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Camera", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Camera;
            }
            else if (StepName.Contains("Label", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.StickerText;
            }
            else if (StepName.Contains("Laser", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Asterisk;
            }
            else if (StepName.Contains("Qgate", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Q-gate", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.EyeCheck;
            }
            else if ((StepName.Contains("Loader", System.StringComparison.OrdinalIgnoreCase)
                    && !StepName.Contains("Unloader", System.StringComparison.OrdinalIgnoreCase))
                || StepName.Contains("Loading", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Import;
            }
            else if (StepName.Contains("Dispensing", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Printer3dNozzle;
            }
            else if (StepName.Contains("Depaneling", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.ScissorsCutting;
            }
            else if (StepName.Contains("Place", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.SelectPlace;
            }
            else if (StepName.Contains("ICT", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Flesh", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Flash", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Chip;
            }
            else if (StepName.Contains("Packing", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Packaging", System.StringComparison.OrdinalIgnoreCase)
                || StepName.Contains("Semicheck", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.PackageVariant;
            }
            else if (StepName.Contains("Leak", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Submarine;
            }
            else if (StepName.Contains("Oven", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Stove;
            }
            else if (StepName.Contains("MES", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.DatabaseArrowUp;
            }
            else if (StepName.Contains("Assembly", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Tools;
            }
            else if (StepName.Contains("Coating", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Printer3dNozzle;
            }
            else if (StepName.Contains("Press", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.ArrowCollapseVertical;
            }
            else if (StepName.Contains("Unloader", System.StringComparison.OrdinalIgnoreCase))
            {
                LineIcon = PackIconKind.Export;
            }
            else
                LineIcon = PackIconKind.RobotIndustrial;
        }
    }
}
