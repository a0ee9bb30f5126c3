using GraphX.Controls;
using QuickGraph;

namespace AnalyseToolWpf.DataObjects
{
    /// <summary>
    /// GraphX display area bound to the vertex and edge types of the flow graph.
    /// </summary>
    public class OrderOperationFlowGraphArea : GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>>
    {
    }
}
