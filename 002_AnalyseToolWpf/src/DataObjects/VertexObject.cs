/*
 * Defines the vertex and edge types that the graph, area and logic core types are built on.
 * DataVertex carries one order step's display data, along with hover, selection and virtual state.
 * AutoLineIcon picks an icon from keywords in the step name but does not store it, so a caller
 * must assign the result to LineIcon before it shows. DataEdge links two vertices and carries
 * optional text and a brush for drawing.
 */
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Workers;
using GraphX.Common.Models;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows.Media;

namespace AnalyseToolWpf.DataObjects
{
    public class DataVertex : VertexBase
    {
        public string StepName { get; set; }
        public string WorkCenter { get; set; }

        public string StepId { get; set; }

        /// <summary>
        /// Counts are kept as strings, so they are shown as given and are never summed or compared
        /// as numbers here.
        /// </summary>
        public string StartedCount { get; set; }
        public string FinishedCount { get; set; }

        /// <summary>
        /// Starts as RobotIndustrial, the same icon AutoLineIcon returns when no keyword matches,
        /// and changes only when a caller sets it.
        /// </summary>
        public PackIconKind LineIcon { get; set; } = PackIconKind.RobotIndustrial;
        public bool IsFirstStep { get; set; } = false;
        public bool IsLastStep { get; set; } = false;
        public int StepIndex { get; set; }

        public OrderStep StepBase { get; set; }

        /// <summary>
        /// Both flags default to false, and nothing in this class sets them.
        /// </summary>
        public bool WipIntegrations { get; set; } = false;
        public bool BomIntegrations { get; set; } = false;


        /// <summary>
        /// The parameterless constructor leaves StepName null, and StepName must be set before
        /// AutoLineIcon is called.
        /// </summary>
        public DataVertex() { }
        public DataVertex(string stepName) { StepName = stepName; }

        /// <summary>
        /// Hover, selection and virtual state are plain auto-properties, and their setters raise no
        /// change notification.
        /// </summary>
        public bool MouseHover { get; set; }

        public bool Selected { get; set; }

        public bool IsVirtual { get; set; }

        /// <summary>
        /// Maps the step name to an icon by case-insensitive substring tests, checked top to bottom
        /// so that the first matching branch wins.
        /// </summary>
        public PackIconKind AutoLineIcon()
        {

            // Because the first match wins, the order decides mixed names. "Repair Packing" hits
            // this Analyse/Repair test and gets Tools before Packing is tried. "Laser Label" gets
            // StickerText because Label is tested before Laser. "Unloader 1" skips the Loader
            // branch, which excludes Unloader, and falls through to Export near the end. Matching
            // is on substrings, so "Compression" contains "press" and gets ArrowCollapseVertical.
            if (StepName.Contains("Analyse", StringComparison.OrdinalIgnoreCase) || StepName.Contains("Analysis", StringComparison.OrdinalIgnoreCase) || StepName.Contains("Analyzis", StringComparison.OrdinalIgnoreCase) || StepName.Contains("Repair", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Tools; }
            else if (StepName.Contains("Packing", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.PackageVariant; }
            else if (StepName.Contains("Backflush", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.DatabaseSync; }
            else if (StepName.Contains("EOL", StringComparison.OrdinalIgnoreCase) || (StepName.Contains("TLC", StringComparison.OrdinalIgnoreCase)) || (StepName.Contains("Endtest", StringComparison.OrdinalIgnoreCase))) { return PackIconKind.DesktopClassic; }
            else if (StepName.Contains("Screwing", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.ScrewMachineFlatTop; }
            else if (StepName.Contains("AOI", StringComparison.OrdinalIgnoreCase) || StepName.Contains("PinCheck", StringComparison.OrdinalIgnoreCase) || StepName.Contains("Pin Check", StringComparison.OrdinalIgnoreCase) || StepName.Contains("Camera", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Camera; }
            else if (StepName.Contains("Label", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.StickerText; }
            else if (StepName.Contains("Laser", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Asterisk; }
            else if (StepName.Contains("Qgate", StringComparison.OrdinalIgnoreCase) || (StepName.Contains("Q-gate", StringComparison.OrdinalIgnoreCase))) { return PackIconKind.EyeCheck; }
            else if ((StepName.Contains("Loader", StringComparison.OrdinalIgnoreCase) && !StepName.Contains("Unloader", StringComparison.OrdinalIgnoreCase)) || StepName.Contains("Loading", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Import; }
            else if (StepName.Contains("Dispensing", StringComparison.OrdinalIgnoreCase) || StepName.Contains("Separate", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Printer3dNozzle; }
            else if (StepName.Contains("Depaneling", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.ScissorsCutting; }
            else if (StepName.Contains("Place", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.SelectPlace; }
            else if (StepName.Contains("ICT", StringComparison.OrdinalIgnoreCase) || (StepName.Contains("Flesh", StringComparison.OrdinalIgnoreCase)) || (StepName.Contains("Flash", StringComparison.OrdinalIgnoreCase))) { return PackIconKind.Chip; }
            else if (StepName.Contains("Packing", StringComparison.OrdinalIgnoreCase) || StepName.Contains("Packaging", StringComparison.OrdinalIgnoreCase) || StepName.Contains("Semicheck", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.PackageVariant; }
            else if (StepName.Contains("Leak", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Submarine; }
            else if (StepName.Contains("Oven", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Stove; }
            else if (StepName.Contains("MES", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.DatabaseArrowUp; }
            else if (StepName.Contains("Assembly", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Tools; }
            else if (StepName.Contains("Coating", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Printer3dNozzle; }
            else if (StepName.Contains("Press", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.ArrowCollapseVertical; }
            else if (StepName.Contains("Barcode", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.DataMatrix; }
            else if (StepName.Contains("Unloader", StringComparison.OrdinalIgnoreCase)) { return PackIconKind.Export; }
            else return PackIconKind.RobotIndustrial;


        }
    }

    /// <summary>
    /// This is the edge type used by each of the graph, area and logic core types.
    /// </summary>
    public class DataEdge : GraphX.Common.Models.EdgeBase<DataVertex>
    {
        /// <summary>
        /// Defaults to null, and ToString returns it unchanged, so an edge without text reports
        /// null.
        /// </summary>
        public string Text { get; set; } = null;
        /// <summary>
        /// Used for drawing, and stays black unless a caller sets another brush.
        /// </summary>
        public Brush Brush { get; set; } = Brushes.Black;

        /// <summary>
        /// The weight defaults to 1, the same weight the parameterless constructor uses.
        /// </summary>
        public DataEdge(DataVertex source, DataVertex target, double weight = 1) : base(source, target, weight)
        {
        }

        /// <summary>
        /// Leaves source and target null, with weight 1.
        /// </summary>
        public DataEdge() : base(null, null, 1)
        {
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
