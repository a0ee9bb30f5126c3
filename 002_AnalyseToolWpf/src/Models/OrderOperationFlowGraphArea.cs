/*
 * GraphX display area that draws any bidirectional graph of DataVertex and DataEdge items.
 */
using GraphX.Controls;
using QuickGraph;

namespace AnalyseToolWpf.Models
{
    public class OrderOperationFlowGraphArea : GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>>
    {
        public OrderOperationFlowGraphArea() : base()
        {

        }
    }
}
