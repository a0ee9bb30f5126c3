/*
 * Holds the nodes and arrows of one flow diagram of steps.
 */
using AnalyseToolWpf.Controls;
using System.Collections.Generic;

namespace AnalyseToolWpf.Pages.UnitSearchPage.PopUp
{
    public class StepMapBase
    {
        public StepMapBase(List<FlowDiagramNode> nodes, List<FlowDiagramArrow> arrows)
        {
            Nodes = nodes;
            Arrows = arrows;
        }
        public List<FlowDiagramNode> Nodes { get; set; }

        public List<FlowDiagramArrow> Arrows { get; set; }

        /// <summary>
        /// Starts with two empty lists, so callers can add to them without a null check.
        /// </summary>
        public StepMapBase() : this(new List<FlowDiagramNode>(), new List<FlowDiagramArrow>())
        {
        }
    }
}
