/*
 * GraphX logic core typed to the same vertex, edge and graph types as the display area.
 */
using GraphX.Logic.Models;
using QuickGraph;

namespace AnalyseToolWpf.Models
{
    public class OrderOperationFlowLogicCore : GXLogicCore<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>>
    {
        public OrderOperationFlowLogicCore() : base()
        {

        }
    }
}
