/*
 * Names a GraphX display area for DataVertex and DataEdge graphs.
 */
using GraphX.Controls;
using QuikGraph;

namespace AnalyseToolWpf.DataObjects
{
    public class OrderOperationFlowGraphArea : GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>>
    {
    }
}
