/*
 * Names the GraphX logic core for the same DataVertex and DataEdge graph types.
 */
using GraphX.Logic.Models;
using QuikGraph;

namespace AnalyseToolWpf.DataObjects
{
    public class OrderOperationFlowLogicCore : GXLogicCore<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>>
    {
    }
}
