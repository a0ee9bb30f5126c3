// Stand-in for GraphX: the vertex and edge base types, the logic core with its algorithm settings,
// and the algorithm enums and parameter classes, as the app sets them.
using QuikGraph;

namespace GraphX.Common.Enums
{
    /// <summary>
    /// Each enum here has only one member, while GraphX's own enums list several algorithms and
    /// image types.
    /// </summary>
    public enum LayoutAlgorithmTypeEnum { Tree }
    public enum OverlapRemovalAlgorithmTypeEnum { FSA }
    public enum EdgeRoutingAlgorithmTypeEnum { SimpleER }
    public enum ImageType { PNG }
}

namespace GraphX.Common.Models
{
    public abstract class VertexBase
    {
    }

    public abstract class EdgeBase<TVertex> : IEdge<TVertex>
    {
        protected EdgeBase(TVertex source, TVertex target, double weight = 1)
        {
            Source = source;
            Target = target;
            Weight = weight;
        }

        public TVertex Source { get; set; }
        public TVertex Target { get; set; }
        public double Weight { get; set; }
    }
}

namespace GraphX.Logic.Algorithms.LayoutAlgorithms
{
    public enum LayoutDirection { LeftToRight }
    public enum SpanningTreeGeneration { DFS }

    /// <summary>LayerGap and VertexGap space the layers and the vertices of a layer.</summary>
    public class SimpleTreeLayoutParameters
    {
        public double ComponentGap { get; set; }
        public LayoutDirection Direction { get; set; }
        public double LayerGap { get; set; } = 10;
        public bool OptimizeWidthAndHeight { get; set; }
        public double VertexGap { get; set; } = 10;
        public double WidthPerHeight { get; set; }
        public SpanningTreeGeneration SpanningTreeGeneration { get; set; }
    }
}

namespace GraphX.Logic.Algorithms.OverlapRemoval
{
    public class OverlapRemovalParameters
    {
        public float HorizontalGap { get; set; }
        public float VerticalGap { get; set; }
    }
}

namespace GraphX.Logic.Algorithms.EdgeRouting
{
    public class SimpleERParameters
    {
    }
}

namespace GraphX.Logic.Models
{
    using GraphX.Common.Enums;

    /// <summary>The graph and the algorithm settings that GraphArea.GenerateGraph follows.</summary>
    public class GXLogicCore<TVertex, TEdge, TGraph>
        where TEdge : IEdge<TVertex>
        where TGraph : class, IBidirectionalGraph<TVertex, TEdge>
    {
        public TGraph Graph { get; set; }
        /// <summary>
        /// In this stub, GenerateGraph reads only Graph and DefaultLayoutAlgorithmParams. The
        /// algorithm choices and the overlap, routing, curving and parallel-edge settings change
        /// nothing.
        /// </summary>
        public LayoutAlgorithmTypeEnum DefaultLayoutAlgorithm { get; set; }
        public object DefaultLayoutAlgorithmParams { get; set; }
        public OverlapRemovalAlgorithmTypeEnum DefaultOverlapRemovalAlgorithm { get; set; }
        public object DefaultOverlapRemovalAlgorithmParams { get; set; }
        public EdgeRoutingAlgorithmTypeEnum DefaultEdgeRoutingAlgorithm { get; set; }
        public object DefaultEdgeRoutingAlgorithmParams { get; set; }
        public bool EnableParallelEdges { get; set; }
        public bool EdgeCurvingEnabled { get; set; }
        public int ParallelEdgeDistance { get; set; }
    }
}
