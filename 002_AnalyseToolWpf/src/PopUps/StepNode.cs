/*
 * Holds display data for a step flow view. StepNode carries a step's labels, counts kept as
 * strings, yield, connector flags and grid placement. ArrowNode is a line between two points.
 */
using System.Windows;
using System.Windows.Controls;

namespace AnalyseToolWpf.PopUps
{
    public class StepNode
    {
        public string Name { get; set; } = "";
        public string WorkCenter { get; set; } = "";
        public string YieldTotal { get; set; } = "";
        public string StepNum { get; set; } = "";
        public bool IsCentered { get; set; } = true;
        public bool IsOptional { get; set; } = false;

        /// <summary>
        /// A centred node spans two rows and starts at row 1; any other node takes one row at row
        /// 2.
        /// </summary>
        public int RowSpan => IsCentered ? 2 : 1;
        public int RowNum => IsCentered ? 1 : 2;

        public bool HasInput { get; set; } = false;
        public bool HasBottInput { get; set; } = false;
        public bool HasFailOutput { get; set; } = false;
        public bool HasYieldOutput { get; set; } = false;
        public bool HasVirtualOutput { get; set; } = false;
        public bool HasReturnInput { get; set; } = false;
        public int IndexOf { get; set; } = -1;
        public double YieldPrc { get; set; } = 0;
        /// <summary>
        /// The value is formatted with two decimals in the current culture, so 97.456 becomes
        /// "97.46%".
        /// </summary>
        public string YieldPrcStr => $"{YieldPrc:F2}%";
        public string PassTotal { get; set; } = "0";
        public string FailTotal { get; set; } = "0";
        public string ScrapTotal { get; set; } = "0";
        /// <summary>
        /// For example, step "10", name "Solder" and work centre "WC1" give "10 - Solder  [ WC1 ]",
        /// with two spaces before the bracket.
        /// </summary>
        public string NameFull => this.StepNum + " - " + this.Name + "  [ " + this.WorkCenter + " ]";
    }

    public class ArrowNode
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        public bool IsBidirectional { get; set; } = false; // Nyilak irányjelzése

        public ArrowNode() { }
        public ArrowNode(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }
    }
}
