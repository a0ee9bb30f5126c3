// Stand-in for GraphX.Controls: GraphArea creates a VertexControl per vertex and an EdgeControl per
// edge of its logic core's graph and places them in layers; ZoomControl scales its content to fit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GraphX.Common.Enums;
using GraphX.Controls.Models;
using GraphX.Logic.Algorithms.LayoutAlgorithms;
using GraphX.Logic.Models;
using QuikGraph;

[assembly: XmlnsDefinition("http://schemas.panthernet.ru/graphx/", "GraphX.Controls")]

namespace GraphX.Controls.Models
{
    public class VertexPositionEventArgs : EventArgs
    {
        public VertexPositionEventArgs(Point position) => Position = position;
        public Point Position { get; }
    }
}

namespace GraphX.Controls
{
    /// <summary>Shows its vertex (the content and the data context) at a place on the area.</summary>
    public class VertexControl : ContentControl
    {
        public VertexControl(object vertex)
        {
            Vertex = vertex;
            Content = vertex;
            DataContext = vertex;
        }

        public object Vertex { get; }

        public event EventHandler<VertexPositionEventArgs> PositionChanged;

        /// <summary>The top left corner on the area.</summary>
        public Point GetPosition(bool final = false, bool round = false)
        {
            // The final argument has no effect in this stub; the position is read from Canvas.Left
            // and Canvas.Top, and a NaN becomes 0.
            double x = Canvas.GetLeft(this), y = Canvas.GetTop(this);
            var point = new Point(double.IsNaN(x) ? 0 : x, double.IsNaN(y) ? 0 : y);
            return round ? new Point(Math.Round(point.X), Math.Round(point.Y)) : point;
        }

        internal void SetPosition(Point position)
        {
            Canvas.SetLeft(this, position.X);
            Canvas.SetTop(this, position.Y);
            PositionChanged?.Invoke(this, new VertexPositionEventArgs(position));
        }
    }

    /// <summary>
    /// Draws its edge from the source to the target vertex, or the path given by
    /// SetEdgePathManually while ManualDrawing is on, in its Foreground brush.
    /// </summary>
    public class EdgeControl : Control
    {
        private PathGeometry _manualPath;

        public EdgeControl(VertexControl source, VertexControl target, object edge)
        {
            Source = source;
            Target = target;
            Edge = edge;
            IsHitTestVisible = false;
            source.PositionChanged += (_, _) => InvalidateVisual();
            target.PositionChanged += (_, _) => InvalidateVisual();
        }

        public VertexControl Source { get; }
        public VertexControl Target { get; }
        public object Edge { get; }
        public bool ManualDrawing { get; set; }

        public void SetEdgePathManually(PathGeometry geometry)
        {
            _manualPath = geometry;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // This stub draws only a straight line, 1.5 wide, from the centre of one vertex to the
            // centre of the other, with no arrow head, whereas GraphX's EdgeControl also draws
            // arrows.
            var pen = new Pen(Foreground ?? Brushes.Black, 1.5);
            if (ManualDrawing && _manualPath != null)
            {
                drawingContext.DrawGeometry(null, pen, _manualPath);
                return;
            }
            drawingContext.DrawLine(pen, Center(Source), Center(Target));
        }

        private static Point Center(VertexControl vc)
        {
            var p = vc.GetPosition();
            return new Point(p.X + vc.ActualWidth / 2, p.Y + vc.ActualHeight / 2);
        }
    }

    public class GraphArea<TVertex, TEdge, TGraph> : Canvas
        where TEdge : IEdge<TVertex>
        where TGraph : class, IBidirectionalGraph<TVertex, TEdge>
    {
        public GXLogicCore<TVertex, TEdge, TGraph> LogicCore { get; set; }
        public object EdgeLabelFactory { get; set; }
        public IDictionary<TVertex, VertexControl> VertexList { get; } = new Dictionary<TVertex, VertexControl>();
        public IDictionary<TEdge, EdgeControl> EdgesList { get; } = new Dictionary<TEdge, EdgeControl>();

        /// <summary>The stand-in draws no edge labels and does not drag vertices.</summary>
        public void ShowAllEdgesLabels(bool show = true) { }
        public void SetVerticesDrag(bool isEnabled, bool updateEdgesOnMove = false) { }

        /// <summary>
        /// Creates the controls of the logic core's graph and lays them out: each vertex one layer
        /// right of the nearest vertex it is reached from (breadth first from the vertices nothing
        /// leads to), the layers LayerGap apart and the vertices of a layer VertexGap apart.
        /// </summary>
        public void GenerateGraph(bool generateAllEdges = true, bool dataContextToDataItem = true)
        {
            // This stub ignores generateAllEdges and dataContextToDataItem, so every edge gets a
            // control. It also runs none of the logic core's layout, overlap removal or edge
            // routing algorithms, unlike GraphX, and uses its own breadth-first layering instead.
            Children.Clear();
            VertexList.Clear();
            EdgesList.Clear();
            var graph = LogicCore?.Graph;
            if (graph == null) return;

            foreach (var vertex in graph.Vertices)
            {
                var vc = new VertexControl(vertex);
                VertexList[vertex] = vc;
                Children.Add(vc);
            }
            foreach (var edge in graph.Edges)
            {
                var ec = new EdgeControl(VertexList[edge.Source], VertexList[edge.Target], edge);
                EdgesList[edge] = ec;
                Children.Insert(0, ec);
            }

            UpdateLayout();
            var layers = Layers(graph);
            var parameters = LogicCore.DefaultLayoutAlgorithmParams as SimpleTreeLayoutParameters ?? new SimpleTreeLayoutParameters();
            double x = 0;
            foreach (var layer in layers)
            {
                double y = 0, width = 0;
                foreach (var vc in layer.Select(v => VertexList[v]))
                {
                    vc.SetPosition(new Point(x, y));
                    y += vc.ActualHeight + parameters.VertexGap;
                    width = Math.Max(width, vc.ActualWidth);
                }
                x += width + parameters.LayerGap;
            }
            InvalidateMeasure();
        }

        private static List<List<TVertex>> Layers(TGraph graph)
        {
            var layerOf = new Dictionary<TVertex, int>();
            var queue = new Queue<TVertex>();
            void Start(TVertex v, int layer) { layerOf[v] = layer; queue.Enqueue(v); }

            foreach (var root in graph.Vertices.Where(v => graph.IsInEdgesEmpty(v))) Start(root, 0);
            foreach (var vertex in graph.Vertices)
            {
                if (!layerOf.ContainsKey(vertex)) Start(vertex, layerOf.Count == 0 ? 0 : layerOf.Values.Max() + 1);
                while (queue.Count > 0)
                {
                    var v = queue.Dequeue();
                    foreach (var next in graph.OutEdges(v).Select(e => e.Target).Where(t => !layerOf.ContainsKey(t)))
                        Start(next, layerOf[v] + 1);
                }
            }
            return graph.Vertices.GroupBy(v => layerOf[v]).OrderBy(g => g.Key).Select(g => g.ToList()).ToList();
        }

        /// <summary>The area is as large as the controls placed on it.</summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);
            double width = 0, height = 0;
            foreach (var vc in VertexList.Values)
            {
                var p = vc.GetPosition();
                width = Math.Max(width, p.X + vc.DesiredSize.Width);
                height = Math.Max(height, p.Y + vc.DesiredSize.Height);
            }
            return new Size(width, height);
        }

        /// <summary>Asks for a file and saves the area there as an image.</summary>
        public void ExportAsImageDialog(ImageType imageType, bool useZoomControlSurface = false, double dpi = 96, int quality = 100)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "PNG (*.png)|*.png", DefaultExt = ".png" };
            if (dialog.ShowDialog() != true) return;

            double scale = dpi / 96;
            // This stub ignores imageType, useZoomControlSurface and quality and always writes a
            // PNG. It is sized by dpi/96, so an area 300 wide gives 600 pixels at dpi 192.
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(ActualWidth * scale), (int)Math.Ceiling(ActualHeight * scale), dpi, dpi, PixelFormats.Pbgra32);
            bitmap.Render(this);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using var file = File.Create(dialog.FileName);
            encoder.Save(file);
        }
    }

    /// <summary>Hosts the area; ZoomToFill scales it to fit.</summary>
    public class ZoomControl : ContentControl
    {
        public event EventHandler ZoomAnimationCompleted;

        public void ZoomToFill()
        {
            if (Content is not FrameworkElement content) return;
            // This stub sets the scale at once and raises ZoomAnimationCompleted straight away,
            // with no animation, unlike GraphX's ZoomControl.
            content.LayoutTransform = Transform.Identity;
            content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = content.DesiredSize;
            double scale = size.Width > 0 && size.Height > 0 && ActualWidth > 0 && ActualHeight > 0
                ? Math.Min(ActualWidth / size.Width, ActualHeight / size.Height)
                : 1;
            content.LayoutTransform = new ScaleTransform(scale, scale);
            ZoomAnimationCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
