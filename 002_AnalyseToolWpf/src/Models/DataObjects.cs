/*
 * Describes the graph that GraphX works with. DataVertex holds one production step, linked to its
 * OrderStep, together with its counts, index and display flags. AutoLineIcon picks an icon for the
 * step from keywords in its name. DataEdge links two vertices and adds an optional label and a
 * stroke brush, and its label doubles as its string form.
 */
using System;
using System.Windows;
using System.Windows.Media;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.Workers;
using GraphX.Common.Models;
using MaterialDesignThemes.Wpf;

namespace AnalyseToolWpf.Models {
	/// <summary>
	/// Basic vertex class
	/// </summary>
	public class DataVertex : VertexBase {
		/// <summary>
		/// Default parameterless constructor for vertex.
		/// </summary>
		public DataVertex() {
		}

		/// <summary>
		/// Customized vertex constructor
		/// </summary>
		public DataVertex(string stepName) {
			// Only StepName is set here, so LineIcon keeps its RobotIndustrial default until a
			// caller assigns it, for example from AutoLineIcon.
			StepName = stepName;
		}

		public string StepName { get; set; }

		public string WorkCenter { get; set; }

		public string StepId { get; set; }

		public string StartedCount { get; set; }

		public string FinishedCount { get; set; }

		public int StepIndex { get; set; }

		public OrderStep StepBase { get; set; }

		public PackIconKind LineIcon { get; set; } = PackIconKind.RobotIndustrial;

		public bool MouseHover { get; set; }

		public bool Selected { get; set; }

		public bool IsVirtual { get; set; }

		/// <summary>
		/// Runs case-insensitive substring checks in a fixed order and returns the first match, so
		/// order decides ties: "Laser Label" hits "Label" before "Laser" and yields StickerText. It
		/// returns the icon without storing it in LineIcon. StepName must be non-null, since
		/// Contains is called on it directly.
		/// </summary>
		public PackIconKind AutoLineIcon() {
			if (StepName.Contains("Analyse", StringComparison.OrdinalIgnoreCase)
			    || StepName.Contains("Analysis", StringComparison.OrdinalIgnoreCase)
			    || StepName.Contains("Analyzis", StringComparison.OrdinalIgnoreCase)
			    || StepName.Contains("Repair", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Tools;

			if (StepName.Contains("Packing", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.PackageVariant;

			if (StepName.Contains("Backflush", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.DatabaseSync;

			// These keywords match anywhere in the name, so a short one such as "TLC" also matches
			// longer names that contain it.
			if (StepName.Contains("EOL", StringComparison.OrdinalIgnoreCase)
			    || StepName.Contains("TLC", StringComparison.OrdinalIgnoreCase)
			    || StepName.Contains("Endtest", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.DesktopClassic;

			if (StepName.Contains("Screwing", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.ScrewMachineFlatTop;

			if (StepName.Contains("AOI", StringComparison.OrdinalIgnoreCase)
			    || StepName.Contains("PinCheck", StringComparison.OrdinalIgnoreCase)
			    || StepName.Contains("Pin Check", StringComparison.OrdinalIgnoreCase)
			    || StepName.Contains("Camera", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Camera;

			if (StepName.Contains("Label", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.StickerText;

			if (StepName.Contains("Laser", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Asterisk;

			if (StepName.Contains("Qgate", StringComparison.OrdinalIgnoreCase) ||
			    StepName.Contains("Q-gate", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.EyeCheck;

			if (StepName.Contains("Loader", StringComparison.OrdinalIgnoreCase) ||
			    StepName.Contains("Loading", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Import;

			if (StepName.Contains("Dispensing", StringComparison.OrdinalIgnoreCase) ||
			    StepName.Contains("Separate", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Printer3dNozzle;

			if (StepName.Contains("Depaneling", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.ScissorsCutting;

			if (StepName.Contains("Place", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.SelectPlace;

			if (StepName.Contains("ICT", StringComparison.OrdinalIgnoreCase) ||
			    StepName.Contains("Flesh", StringComparison.OrdinalIgnoreCase) ||
			    StepName.Contains("Flash", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Chip;

			// Any name containing "Packing" has already returned at the earlier check, so here
			// only "Packaging" and "Semicheck" can still match.
			if (StepName.Contains("Packing", StringComparison.OrdinalIgnoreCase) ||
			    StepName.Contains("Packaging", StringComparison.OrdinalIgnoreCase) ||
			    StepName.Contains("Semicheck", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.PackageVariant;

			if (StepName.Contains("Leak", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Submarine;

			if (StepName.Contains("Oven", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Stove;

			// As a plain substring test, "MES" matches any name containing those letters in that
			// order, unless an earlier keyword already matched.
			if (StepName.Contains("MES", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.DatabaseArrowUp;

			if (StepName.Contains("Assembly", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Tools;

			if (StepName.Contains("Coating", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Printer3dNozzle;

			if (StepName.Contains("Press", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.ArrowCollapseVertical;

			if (StepName.Contains("Barcode", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.DataMatrix;

			if (StepName.Contains("Unloader", StringComparison.OrdinalIgnoreCase))
				return PackIconKind.Export;

			// The fallback equals the default value of LineIcon, so an unmatched name looks the
			// same as an unset icon.
			return PackIconKind.RobotIndustrial;
		}
	}

	/// <summary>
	/// Data edge object
	/// </summary>
	public class DataEdge : EdgeBase<DataVertex> {
		/// <summary>
		/// Weight defaults to 1, the same value the parameterless constructor passes.
		/// </summary>
		public DataEdge(DataVertex source, DataVertex target, double weight = 1)
			: base(source, target, weight) {
		}

		/// <summary>
		/// Both endpoints start as null and must be filled in before the edge can link vertices.
		/// </summary>
		public DataEdge() : base(null, null, 1) { }

		// With GraphX we can define additional properties to EdgeBase class.
		public string Text { get; set; } = null;

		/// <summary>
		/// Edges draw in black unless a caller sets another brush.
		/// </summary>
		public Brush Brush { get; set; } = Brushes.Black;

		public override string ToString() {
			// Returns Text as is, so an edge with no label gives null.
			return Text;
		}
	}
}
