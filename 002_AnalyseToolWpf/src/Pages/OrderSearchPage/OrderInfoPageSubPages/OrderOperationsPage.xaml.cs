using AnalyseToolQueryExtension;
using AnalyseToolQueryExtension.Objects;
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Logging;
using AnalyseToolWpf.Services;
using GraphX.Common.Enums;
using GraphX.Controls;
using GraphX.Controls.Models;
using GraphX.Logic.Algorithms.EdgeRouting;
using GraphX.Logic.Algorithms.LayoutAlgorithms;
using GraphX.Logic.Algorithms.OverlapRemoval;
using GraphX.Logic.Models;
using QuikGraph;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AnalyseToolWpf.Pages.OrderSearchPage.OrderInfoPageSubPages
{
    /// <summary>
    /// Interaction logic for OrderOperationsPage.xaml
    /// </summary>
    public partial class OrderOperationsPage : UserControl
    {

        /// <summary>
        /// Starts a new instance of the <see cref="OrderOperationsPage" /> class.
        /// </summary>
        public OrderOperationsPage()
        {
            InitializeComponent();
            // The handler is attached to whichever model becomes the DataContext, so every
            // InitGraph that model raises rebuilds the graph.
            DataContextChanged += (s, a) =>
            {
                CurrentModel.InitGraph += (o, args) =>
                {
                    BuildGraph();
                };
            };
        }
        private OrderOperationsPageViewModel CurrentModel => DataContext as OrderOperationsPageViewModel; // 获取当前模型

        private void BuildGraph()
        {
            if (CurrentModel == null) return; // 如果没有模型，则返回

            // Create the graph to visualize
            var graph = new BidirectionalGraph<DataVertex, DataEdge>();
           
            // Vertices are added before edges because each edge's endpoints must already be in the
            // graph.
            graph.AddVertexRange(CurrentModel.DataVertices); // 添加顶点到图中
            graph.AddEdgeRange(CurrentModel.DataEdges); // 添加边到图中
            // Create the visualization logic
            GXLogicCore <DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> logicCore = 
                new GXLogicCore<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>>()
            {
                Graph = graph,
                // Set the default layout algorithm parameters. For example, use Tree layout
                DefaultLayoutAlgorithm = LayoutAlgorithmTypeEnum.Tree,
                DefaultLayoutAlgorithmParams = new SimpleTreeLayoutParameters
                {
                    ComponentGap = 0,
                    Direction = LayoutDirection.LeftToRight,
                    LayerGap = 65,
                    OptimizeWidthAndHeight = true,
                    VertexGap = 40,
                    WidthPerHeight = 0,
                    SpanningTreeGeneration = SpanningTreeGeneration.DFS,
                },
                DefaultOverlapRemovalAlgorithm = OverlapRemovalAlgorithmTypeEnum.FSA,
                DefaultEdgeRoutingAlgorithm = EdgeRoutingAlgorithmTypeEnum.SimpleER,
                DefaultEdgeRoutingAlgorithmParams = new SimpleERParameters()
                {
                },
                DefaultOverlapRemovalAlgorithmParams = new OverlapRemovalParameters
                {
                    HorizontalGap = 10, // Horisontal gap between vertices
                    VerticalGap = 10,   // Vertical gap between vertices

                },

                EnableParallelEdges = true,
                EdgeCurvingEnabled = false,
                ParallelEdgeDistance = 20,
            };

            gg_Area.LogicCore = logicCore; // Assign the logic to the Logic core property
            gg_Area.EdgeLabelFactory = null;
            gg_Area.ShowAllEdgesLabels(false);
            // This property sets direction of vertex creation for layouts. It's better to set the value before call to GenerateGraph()
            gg_Area.FlowDirection = System.Windows.FlowDirection.LeftToRight;

            // This method will generate UI controls for vertices and edges based on DataSource property (generally for logic core)
            // and running layout algorithm on its data.
            gg_Area.GenerateGraph(true, true);
            // Edge controls exist only after GenerateGraph, so colouring is done here. An edge
            // with no brush is drawn black.
            foreach (var edge in gg_Area.EdgesList)
            {
                var e = edge.Key;
                var ec = edge.Value;
                Brush color = e?.Brush ?? Brushes.Black;
                ec.Foreground = color;
                ec.Background = color;
                ec.BorderBrush = color;
            }
            // This runs after layout and colouring so it works on the final edge controls.
            GraphHelper.ApplySCurves(gg_Area);

            //ZoomCtrl是用来做缩放逻辑的控件
            gg_Area.SetVerticesDrag(false, false);
            //禁止拖动
            gg_Area.AllowDrop = false;
            // Fitting is done last so it uses the bounds of the finished layout.
            ZoomCtrl.ZoomToFill();// 自动Fill最合适的大小
        }

        /// <summary>
        /// Exports the graph as an image.
        /// </summary>
        private void ExportGraph(object sender, RoutedEventArgs e)
        {
            gg_Area.ExportAsImageDialog(ImageType.PNG, false, 96, 100);
        }

        private void ZoomCtrl_OnZoomAnimationCompleted(object sender, EventArgs e)
        {

        }
    }

    public class OrderOperationsPageViewModel : ViewModelBase
    {
        private List<DataVertex> _dataVertices = new();
        private List<DataEdge> _dataEdges = new();
        public List<DataVertex> DataVertices { get => _dataVertices; set { _dataVertices = value; OnPropertyChanged(nameof(DataVertices)); } }
        public List<DataEdge> DataEdges { get => _dataEdges; set { _dataEdges = value; OnPropertyChanged(nameof(DataEdges)); } }
        public event EventHandler InitGraph;
        private bool _loadingBar = false; // 加载条的可见性标志
        public bool LoadingBar { get => _loadingBar; set { _loadingBar = value; OnPropertyChanged(nameof(LoadingBar)); } }
        private string _order;
        public OrderOperationsPageViewModel()
        {
        }
        /// <summary>
        /// Data is reloaded only when the order differs from the last one loaded. The lists are
        /// cleared in place, so no change notification is raised for them.
        /// </summary>
        public async Task InitDataAsync(string order)
        {
            LoadingBar = true;
            OrderInfoPageHelper.SetPageProgressIndicator(true);
            try
            {
                if (_order != order)
                {
                    DataVertices.Clear();
                    DataEdges.Clear();
                    var steps = await new Query().GetOrderOperationFlow(order);
                    var wipIntegrations = await new Query().GetOrderAllIntegrations(order);
                    var mat = await new Query().GetOrderMaterial(order);
                    var bomIntegrations = await new Query().GetOrderBomIntegrations(mat.Value);
                    // The type test also fails on null. A missing or empty step list leaves both lists
                    // empty, the order is not recorded, and the next call queries again.
                    if (steps.Values is List<OrderStep> && steps.Values.Count > 0)
                    {
                        // Null counts show as "0" and a null StepIndex becomes 0. A step is flagged
                        // for WIP or BOM when any integration names its StepId.
                        foreach (DataVertex dv in steps.Values.Select(step => new DataVertex { StepId = step.StepId, StepName = step.StepName, FinishedCount = step.QtyYieldTotal?.ToString() ?? "0", IsVirtual = step.IsOptionalStep, StartedCount = step.QtyProcessStart?.ToString() ?? "0", StepIndex = step.StepIndex ?? default, StepBase = step, WorkCenter = step.Equipment, WipIntegrations = wipIntegrations.Values.Find(x => x.ProcessStep == step.StepId) != null, BomIntegrations = bomIntegrations.Values.Find(x => x.ProcessStep == step.StepId) != null }))
                        {
                            dv.LineIcon = dv.AutoLineIcon();
                            DataVertices.Add(dv);
                        }
                        // YieldAndFail and None flow types get no edge. Each flow links to the first
                        // vertex whose StepIndex equals NextStep, so NextStep 3 joins the vertex with
                        // StepIndex 3. Yield is green, Fail is red, and any other type is yellow.
                        foreach (DataEdge de in DataVertices.SelectMany(vertex => vertex.StepBase.Flow.OrderByDescending(x => x.NextStep).Where(flow => flow.FlowType != OrderStepFlowType.YieldAndFail && flow.FlowType != OrderStepFlowType.None).Select(flow => new DataEdge(vertex, DataVertices.Find(x => x.StepIndex == flow.NextStep), 1) { Brush = flow.FlowType == OrderStepFlowType.Yield ? Brushes.LimeGreen : flow.FlowType == OrderStepFlowType.Fail ? Brushes.Red : Brushes.Yellow })))
                        {
                            DataEdges.Add(de);

                        }
                        _order = order;
                    }
                    // This is raised even when no steps came back, so the page redraws with the
                    // cleared lists.
                    InitGraph?.Invoke(this, EventArgs.Empty);

                }
            }
            catch (Exception ex)
            {
                LogManager.For("App").Error("OrderOperations", ex.Message, ex);
            }
            finally
            {
                // Reset on every path, so a failed query does not leave the page loading.
                OrderInfoPageHelper.SetPageProgressIndicator(false);
                LoadingBar = false;
            }
        }

        /// <summary>
        /// Clearing the stored order defeats the same-order check, so the queries run again.
        /// </summary>
        public async Task RefreshDataAsync()
        {
            var order = _order;
            _order = null;
            await InitDataAsync(order);
        }


    }
}
