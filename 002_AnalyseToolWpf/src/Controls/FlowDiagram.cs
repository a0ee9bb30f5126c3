/*
 * Draws a left-to-right chain of step panels on a Canvas and joins them with curved, colored
 * arrows. Each redraw takes two dispatcher passes. DrawInternal rebuilds one Grid per entry in
 * Nodes inside a StackPanel, counts how many arrow ends attach to each side of every node, and
 * widens the canvas to fit. DrawArrows then runs after layout: it finds each node's
 * ContentPresenter by its generated name and hands the pin points to DrawCurvedArrow. Nodes and
 * Arrows are shared by both passes and are linked through node Id values, and the per-node pin
 * counters change on every pass. Hover and click events push state into OrderFlowInfoViewModel
 * content.
 */
using AnalyseToolWpf.DataObjects;
using AnalyseToolWpf.Workers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace AnalyseToolWpf.Controls
{
    /// <summary>
    /// Panels are placed in list order, while the side an arrow uses depends only on comparing node
    /// Ids.
    /// </summary>
    public class FlowDiagram : Canvas
    {
        /// <summary>
        /// Holds the StackPanel built by the latest DrawInternal call; each redraw replaces it
        /// rather than reusing it.
        /// </summary>
        private StackPanel _panel;

        /// <summary>
        /// Both lists start empty, which makes the constructor fill them with sample data.
        /// Assigning new lists shows nothing until the next redraw, which comes from SafeDraw, load
        /// or resize.
        /// </summary>
        public List<FlowDiagramNode> Nodes { get; set; } = new List<FlowDiagramNode>();
        /// <summary>
        /// Arrow From and To are matched against node Id values, not list positions.
        /// </summary>
        public List<FlowDiagramArrow> Arrows { get; set; } = new List<FlowDiagramArrow>();

        /// <summary>
        /// Only a SolidColorBrush value has an effect: the hover animation reads its Color and
        /// falls back to transparent for any other brush.
        /// </summary>
        public static readonly DependencyProperty HoverBackgroundProperty =
            DependencyProperty.Register(nameof(HoverBackground), typeof(Brush), typeof(FlowDiagram),
            new PropertyMetadata(Brushes.LightGray));

        public Brush HoverBackground
        {
            get => (Brush)GetValue(HoverBackgroundProperty);
            set => SetValue(HoverBackgroundProperty, value);
        }

        #region Base panel settings
        /// <summary>
        /// Maximum width of node panel
        /// </summary>
        public double MaxBasePanelWidth { get; set; } = 350d;
        /// <summary>
        /// Minumum width of node panel
        /// </summary>
        public double MinBasePanelWidth { get; set; } = 200d;
        /// <summary>
        /// Padding of node panel
        /// </summary>
        public double BasePanelPadding { get; set; } = 40d;
        #endregion
        /// <summary>
        /// The property initializers run before this body, so Nodes is empty here and the sample
        /// data is loaded. Drawing is deferred to Loaded because ActualHeight is still zero before
        /// layout.
        /// </summary>
        public FlowDiagram()
        {
            if (Nodes?.Count <= 0)
            {
                _ = PreGenerate();
            }

            Loaded += (s, e) => Dispatcher.BeginInvoke(new Action(DrawInternal),
                DispatcherPriority.Loaded);
        }
        /// <summary>
        /// Every size change queues a full rebuild at Loaded priority, so panel heights follow the
        /// new ActualHeight.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Dispatcher.BeginInvoke(new Action(DrawInternal),
                DispatcherPriority.Loaded);
        }
        /// <summary>
        /// Rebuilds every node panel from scratch. Clearing Children also removes the arrows from
        /// the previous pass, which DrawArrows adds again afterwards.
        /// </summary>
        private void DrawInternal()
        {
            Children.Clear();
            _panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Height = ActualHeight,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            foreach (FlowDiagramNode node in Nodes)
            {
                // Two equal star rows split the height in half, so a LineStartAlign node placed in
                // the lower row starts at the vertical middle.
                Grid basePanel = new Grid
                {
                    Width = MaxBasePanelWidth,
                    Height = ActualHeight,
                    Background = Brushes.Transparent,
                    RowDefinitions =
                    {
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition{ Height = new GridLength(1, GridUnitType.Star) }
                    }
                };

                // Fades the panel from transparent to the hover color over 0.1 s and sets
                // MouseHover on the node's view model so its template can react.
                basePanel.MouseEnter += (_, _)
                    =>
                {
                    Storyboard sb = new Storyboard();
                    ColorAnimation ca = new ColorAnimation
                    {
                        From = Colors.Transparent,
                        To = (HoverBackground as SolidColorBrush)?.Color ?? Colors.Transparent,
                        Duration = TimeSpan.FromSeconds(0.1)
                    };

                    Storyboard.SetTargetProperty(ca, new PropertyPath("(Panel.Background).(SolidColorBrush.Color)"));
                    Storyboard.SetTarget(ca, basePanel);

                    sb.Children.Add(ca);
                    sb.Begin();

                    if (node.Content is OrderFlowInfoViewModel model)
                    {
                        model.MouseHover = true;
                    }
                };

                // Fades back to transparent from whatever color the animation reached, and clears
                // the hover flag.
                basePanel.MouseLeave += (_, _)
                    =>
                {
                    Storyboard sb = new Storyboard();
                    ColorAnimation ca = new ColorAnimation
                    {
                        To = Colors.Transparent,
                        Duration = TimeSpan.FromSeconds(0.1)
                    };

                    Storyboard.SetTargetProperty(ca, new PropertyPath("(Panel.Background).(SolidColorBrush.Color)"));
                    Storyboard.SetTarget(ca, basePanel);

                    sb.Children.Add(ca);
                    sb.Begin();

                    if (node.Content is OrderFlowInfoViewModel model)
                    {
                        model.MouseHover = false;
                    }
                };

                basePanel.MouseLeftButtonDown += (_, _)
                    =>
                {
                    // Clears Selected on every node's view model before marking the clicked one,
                    // so this handler leaves exactly one selected. The Select/ToList is run only
                    // for its side effect and yields a new list holding the same node objects.
                    Nodes = Nodes.Select(x =>
                    {
                        if (x.Content is OrderFlowInfoViewModel model)
                        {
                            model.Selected = false;
                        }
                        return x;
                    }).ToList();

                    if (node.Content is OrderFlowInfoViewModel model)
                    {
                        model.Selected = true;
                    }
                };

                // Calc pinout node
                node.LeftPinoutCount =
                    Arrows.FindAll(x => x.From < node.Id && x.To == node.Id).Count +
                    Arrows.FindAll(x => x.From == node.Id && x.To < node.Id).Count;

                // The right count gathers arrows that arrive from a higher Id or leave toward a
                // higher Id; the left count above is the mirror for lower Ids. With the sample
                // arrows, node 3 gets left 1 (2→3) and right 3 (3→5, 3→4, 4→3). These counts
                // follow the same side rule that DrawArrows applies.
                node.RightPinoutCount =
                    Arrows.FindAll(x => x.From > node.Id && x.To == node.Id).Count +
                    Arrows.FindAll(x => x.From == node.Id && x.To > node.Id).Count;

                // MaxWidth leaves room for the padding on both sides: 350 − 2·40 = 270 with the
                // defaults. The name FlowNode{Id} and the node stored in Tag are how DrawArrows
                // finds this presenter and its node again, so two nodes with the same Id would
                // share a name.
                ContentPresenter cp = new ContentPresenter
                {
                    MaxWidth = MaxBasePanelWidth - 2 * BasePanelPadding,
                    Margin = new Thickness(BasePanelPadding),
                    VerticalAlignment = node.LineStartAlign ? VerticalAlignment.Top : VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Name = $"FlowNode{node.Id}",
                    Tag = node,
                    DataContext = node.DataContext,
                    Content = node.Content
                };

                // A LineStartAlign node gets only the lower row and is top-aligned; every other
                // node spans both rows and is centered.
                Grid.SetRow(cp, node.LineStartAlign ? 1 : 0);
                Grid.SetRowSpan(cp, node.LineStartAlign ? 1 : 2);
                basePanel.Children.Add(cp);

                _panel.Children.Add(basePanel);
            }

            Children.Add(_panel);
            // Canvas does not size itself from its children. The panel is therefore measured with
            // unlimited width at the control's height, arranged at its desired size, and that
            // width is copied to Width; for example, three nodes give 3 × 350 = 1050.
            _panel.Measure(new Size(double.PositiveInfinity, ActualHeight));
            _panel.Arrange(new Rect(_panel.DesiredSize));
            Width = _panel.DesiredSize.Width;

            // Arrows need the final positions and ActualHeight of the presenters, so drawing them
            // is queued to run after this method instead of being called directly.
            _ = Dispatcher.InvokeAsync(new Action(DrawArrows), DispatcherPriority.Render);
        }
        /// <summary>
        /// Can be called from any thread. Off the UI thread it blocks in Dispatcher.Invoke until
        /// the redraw has run there.
        /// </summary>
        public void SafeDraw()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(SafeDraw));
            }
            else
                DrawInternal();
        }

        /// <summary>
        /// Walks Arrows in order and gives each arrow end the next free pin on the chosen side of
        /// its node. Arrows whose endpoints are not found as presenters, or whose Tag is not a
        /// node, are skipped.
        /// </summary>
        private void DrawArrows()
        {
            foreach (var relation in Arrows)
            {
                var fromCP = VisualTreeHelpers.FindChild<ContentPresenter>(this, $"FlowNode{relation.From}");
                var toCP = VisualTreeHelpers.FindChild<ContentPresenter>(this, $"FlowNode{relation.To}");

                if (fromCP == null || toCP == null) continue;

                if (fromCP.Tag is not FlowDiagramNode fromNode
                    || toCP.Tag is not FlowDiagramNode toNode) continue;

                // Each pass advances a counter once per counted arrow end, so it finishes at its
                // count. This wrap restarts the numbering at the top slot on the next redraw.
                if (fromNode.LeftPinoutCall >= fromNode.LeftPinoutCount) fromNode.LeftPinoutCall = 0;
                if (fromNode.RightPinoutCall >= fromNode.RightPinoutCount) fromNode.RightPinoutCall = 0;
                // Left or Right arrow pin
                bool isArrowOnRightSide = fromNode.Id < relation.To;
                // Offset from top to bot of panel side
                double fixPosFromCalc = fromCP.ActualHeight / 2 / (isArrowOnRightSide
                    ? fromNode.RightPinoutCount 
                    : fromNode.LeftPinoutCount) 
                    * (isArrowOnRightSide ? fromNode.RightPinoutCall + 1 : fromNode.LeftPinoutCall + 1);

                // Pins fill the top half of the presenter: offset = ActualHeight / 2 / count ×
                // (call + 1). With height 120 and three right pins, the ends sit at 20, 40 and 60,
                // the last one at the vertical middle. The counter advances after use so the next
                // arrow on that side takes the next slot.
                if(isArrowOnRightSide) fromNode.RightPinoutCall++; else fromNode.LeftPinoutCall++;


                // The target end uses the same slot scheme and takes its right side when the
                // source has a higher Id.
                if (toNode.LeftPinoutCall >= toNode.LeftPinoutCount) toNode.LeftPinoutCall = 0;
                if (toNode.RightPinoutCall >= toNode.RightPinoutCount) toNode.RightPinoutCall = 0;
                bool isArrowOnRightSideTarget = toNode.Id < relation.From;
                double fixPosToCalc = toCP.ActualHeight / 2 / (isArrowOnRightSideTarget 
                    ? toNode.RightPinoutCount
                    : toNode.LeftPinoutCount) 
                    * (isArrowOnRightSideTarget ? toNode.RightPinoutCall + 1 : toNode.LeftPinoutCall + 1);

                if(isArrowOnRightSideTarget) toNode.RightPinoutCall++; else toNode.LeftPinoutCall++;


                // Pin x is the presenter's right edge, or 0 for the left edge. TranslatePoint
                // converts the point into this canvas's coordinates, which the Path and Ellipse
                // positions rely on.
                var fromPoint = fromCP.TranslatePoint(
                    new Point(isArrowOnRightSide ? fromCP.ActualWidth : 0, fixPosFromCalc), this);

                var toPoint = toCP.TranslatePoint(
                    new Point(isArrowOnRightSideTarget ? toCP.ActualWidth : 0, fixPosToCalc), this);

                DrawCurvedArrow(this, fromPoint, toPoint, relation.Color);
            }
        }

        /// <summary>
        /// Adds one cubic Bézier, a rounded triangular head at end and a ring at start to canvas,
        /// all on top of the node panels. None of them take hit tests, so hover and click still
        /// reach the panels.
        /// </summary>
        private void DrawCurvedArrow(Canvas canvas, Point start, Point end, Brush brush, double cornerRadius = 2.5, double offset = 3.0)
        {
            // Moves start by offset toward the side of end; the ring placement below accounts for
            // this shift.
            if (start.X < end.X)
            {
                start.X += offset;
            }
            else
            {
                start.X -= offset;
            }


            var figure = new PathFigure
            {
                StartPoint = start
            };

            // The control points sit one third and two thirds along the horizontal span, at the
            // start and end heights, so the curve leaves and arrives horizontally. For example,
            // start.X 0 and end.X 300 put them at x 100 and 200.
            double delta = end.X - start.X;
            double c1x = start.X + delta / 3;
            double c2x = end.X - delta / 3;

            Point[] cPoints =
            {
                new Point(c1x, start.Y),
                new Point(c2x, end.Y),
                end
            };

            // Three points in a PolyBezierSegment form a single cubic segment.
            figure.Segments.Add(new PolyBezierSegment(cPoints, true));

            var geometry = new PathGeometry();
            geometry.Figures.Add(figure);

            var path = new Path
            {
                Stroke = brush,
                StrokeThickness = 2,
                Data = geometry,
                IsHitTestVisible = false
            };

            canvas.Children.Add(path);

            // Arrow tip calc
            double end3Pos = (end.Y - start.Y) / 7;
            // The head direction is measured from the second control point shifted toward start by
            // a seventh of the vertical rise, so the tip tilts with the slope. For example, a rise
            // from y 100 to 170 shifts it by 10.
            var direction = end - new Point(cPoints[1].X, cPoints[1].Y - end3Pos);
            direction.Normalize();

            int arrowLength = 10;
            int arrowWidth = 5;

            // The base center lies 10 units back along the direction. The perpendicular normal
            // scaled by 5 gives the two base corners, making the head 10 long and 10 wide.
            var arrowHead = end - direction * arrowLength;
            var normal = new Vector(-direction.Y, direction.X) * arrowWidth;

            var p1 = arrowHead + normal;
            var p2 = arrowHead - normal;

            var arrowGeometry = new StreamGeometry();
            using (var ctx = arrowGeometry.Open())
            {
                // Each edge of the closed, filled triangle is a slightly bowed curve. The chain
                // p1→end→p2→p1 keeps the current point equal to each call's from argument.
                ctx.BeginFigure(p1, isFilled: true, isClosed: true);

                AddRoundedLine(ctx, p1, end, cornerRadius);
                AddRoundedLine(ctx, end, p2, cornerRadius);
                AddRoundedLine(ctx, p2, p1, cornerRadius);
            }
            arrowGeometry.Freeze();

            var arrowPath = new Path
            {
                Fill = brush,
                Data = arrowGeometry,
                IsHitTestVisible = false
            };
            canvas.Children.Add(arrowPath);

            var circle = new Ellipse
            {
                Width = 10,
                Height = 10,
                Stroke = brush,
                StrokeThickness = 3,
                Fill = Brushes.Transparent,
                IsHitTestVisible = false
            };

            // The 10-unit ring is placed relative to the shifted start: going right its left edge
            // is start.X − 7, going left start.X − 3. Its top is start.Y − 5, which centers it
            // vertically on the pin.
            Canvas.SetLeft(circle, start.X < end.X ? start.X - (offset * 2 + 1) : start.X - offset);
            Canvas.SetTop(circle, start.Y - 5);
            canvas.Children.Add(circle);
        }
        /// <summary>
        /// Appends a quadratic curve from the current point to `to`, bent sideways by radius at the
        /// midpoint, so from must equal the current point. For example, from (0,0) to (10,0) gives
        /// control (5, 2.5).
        /// </summary>
        private void AddRoundedLine(StreamGeometryContext ctx, Point from, Point to, double radius)
        {
            var direction = to - from;
            direction.Normalize();

            var normal = new Vector(-direction.Y, direction.X);
            var mid = new Point(
                (from.X + to.X) / 2,
                (from.Y + to.Y) / 2
            );

            var control = mid + normal * radius;

            ctx.QuadraticBezierTo(control, to, isStroked: true, isSmoothJoin: false);
        }

        /// <summary>
        /// Fills Nodes and Arrows with a six-step sample synchronously and returns an already
        /// completed task. The sample includes a back edge 4→3 and two arrows leaving each of nodes
        /// 0 and 3.
        /// </summary>
        private Task PreGenerate()
        {
            Nodes = new List<FlowDiagramNode>
            {
                new FlowDiagramNode { Id = 0, Content = new OrderFlowInfoViewModel { } },
                new FlowDiagramNode { Id = 1, Content = new OrderFlowInfoViewModel { }, LineStartAlign = true },
                new FlowDiagramNode { Id = 2, Content = new OrderFlowInfoViewModel { } },

                new FlowDiagramNode { Id = 3, Content = new OrderFlowInfoViewModel { } },
                new FlowDiagramNode { Id = 4, Content = new OrderFlowInfoViewModel { }, LineStartAlign = true },
                new FlowDiagramNode { Id = 5, Content = new OrderFlowInfoViewModel { } },
            };
            Arrows = new List<FlowDiagramArrow>
            {
                new FlowDiagramArrow { From = 0, To = 2, Color = Brushes.LimeGreen },
                new FlowDiagramArrow { From = 0, To = 1, Color = Brushes.Red },
                new FlowDiagramArrow { From = 1, To = 2, Color = Brushes.LimeGreen },
                new FlowDiagramArrow { From = 2, To = 3, Color = Brushes.LimeGreen },
                new FlowDiagramArrow { From = 3, To = 5, Color = Brushes.LimeGreen },
                new FlowDiagramArrow { From = 3, To = 4, Color = Brushes.Red },
                new FlowDiagramArrow { From = 4, To = 3, Color = Brushes.LimeGreen }
            };

            return Task.CompletedTask;
        }
    }
    /// <summary>
    /// DrawInternal recomputes the pin counts on every redraw; the Call counters are running slot
    /// indices advanced by DrawArrows.
    /// </summary>
    public class FlowDiagramNode
    {
        public int Id { get; set; }
        public object Content { get; set; }
        public object DataContext { get; set; }

        public Brush Background { get; set; } = Brushes.White;
        public Brush BorderBrush { get; set; } = Brushes.DarkSlateGray;
        /// <summary>
        /// When true, the content sits in the lower half of its panel, top-aligned, instead of
        /// centered over the full height.
        /// </summary>
        public bool LineStartAlign { get; set; } = false;
        public double BorderThickness { get; set; } = 1d;
        public double CornerRadius { get; set; } = 15d;
        public int LeftPinoutCount { get; set; } = 0;
        public int RightPinoutCount { get; set; } = 0;
        public int LeftPinoutCall { get; set; } = 0;
        public int RightPinoutCall { get; set; } = 0;
    }
    public class FlowDiagramArrow
    {
        /// <summary>
        /// From and To refer to FlowDiagramNode.Id values.
        /// </summary>
        public int From { get; set; }
        public int To { get; set; }
        /// <summary>
        /// Used for the curve stroke, the head fill and the ring stroke.
        /// </summary>
        public Brush Color { get; set; }
        public bool Virtual { get; set; }
        public double Round { get; set; } = 10d;
    }
}
