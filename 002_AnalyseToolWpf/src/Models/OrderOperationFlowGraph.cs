/*
 * Bidirectional QuickGraph graph of DataVertex nodes joined by DataEdge links.
 */
using QuickGraph;

namespace AnalyseToolWpf.Models
{
    public class OrderOperationFlowGraph : BidirectionalGraph<DataVertex, DataEdge>
    {

        public OrderOperationFlowGraph() : base()
        {

        }
    }
}
