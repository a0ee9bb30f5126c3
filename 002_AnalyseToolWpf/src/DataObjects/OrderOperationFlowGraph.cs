/*
 * Names the QuikGraph bidirectional graph of DataVertex steps linked by DataEdge edges.
 */
using QuikGraph;

namespace AnalyseToolWpf.DataObjects
{
    public class OrderOperationFlowGraph : BidirectionalGraph<DataVertex, DataEdge>
    {
    }
}
