/*
 * Replaces each edge's automatic routing in a GraphX area with hand-built cubic Bézier paths that
 * attach to a chosen side of each vertex box. The paths are redrawn whenever an endpoint vertex
 * moves or resizes. For each edge, SetSCurveGeometry picks a side pair from the centre-to-centre
 * direction and spreads edges sharing a node side into evenly spaced slots.
 * BuildGeometryWithAvoidance then returns either one Bézier or two joined Béziers bowed around
 * other vertices, and an arrowhead following the end of the last drawn segment is appended.
 * Nothing is cached: sides, slots and obstacles come from current positions and
 * ActualWidth/ActualHeight, so vertices must be measured first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GraphX.Controls;
using QuikGraph;
using AnalyseToolWpf.DataObjects;

namespace AnalyseToolWpf.Services
{
    public static class GraphHelper
    {
        // ====== Geo params ======
        private const double PORT_SPACING = 25;      // 左右偏移每根線 25 px
        private const double PARALLEL_STEP = 25;  // 避免平行邊重疊
        /// <summary>
        /// Handle length is the endpoint distance times this, clamped to [HANDLE_MIN, HANDLE_MAX]:
        /// 300 px gives 96, 100 px gives 32 raised to 40, and 1000 px gives 320 cut to 200.
        /// </summary>
        private const double HANDLE_FACTOR = 0.32;
        private const double HANDLE_MIN = 40;
        private const double HANDLE_MAX = 200;
        private const double CURV_FACTOR = 0.22;
        private const double CURV_MIN = 40;
        private const double CURV_MAX = 110;

        private const double ARROW_SIZE = 10.0;
        private const double HORIZ_PRIORITY = 1.6;      // 水平偏好
        private const double ARROW_CURVE_BIAS_DEG = -8; // 箭頭曲率控制把手內偏（接近左右一致）
        private const double ARROW_MAX_BIAS_DEG = 12; // 箭頭最大角度偏差

        // ====== 避障參數（往兩側凸） ======
        private const double AVOID_MARGIN = 12;   // 對障礙盒再往外推
        /// <summary>
        /// With step 40 and max 300 the search tries offsets 40, 80, …, 280, which is seven per
        /// side and fourteen candidates in all.
        /// </summary>
        private const double AVOID_STEP = 40;   // 偏移尋找步長
        private const double AVOID_MAX = 300;  // 最大橫向偏移

        private enum PortSide
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3,
        }

        // 入口：把所有自訂邊改為手動 S 曲線（貼左/右中腰）
        public static void ApplySCurves(GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area)
        {
            foreach (var ec0 in area.EdgesList.Values)
            {
                if (ec0 is not EdgeControl ec) continue;

                // With ManualDrawing on, GraphX takes the path from SetEdgePathManually, and
                // RedrawAllSCurves uses this flag to recognise edges set up here.
                ec.ManualDrawing = true;
                SetSCurveGeometry(area, ec);

                // Any move or resize of either endpoint reruns the layout for this edge alone;
                // other edges whose slot order depends on the moved vertex are refreshed only by
                // RedrawAllSCurves.
                ec.Source.PositionChanged += (s, e) => SetSCurveGeometry(area, ec);
                ec.Target.PositionChanged += (s, e) => SetSCurveGeometry(area, ec);
                ec.Source.SizeChanged += (s, e) => SetSCurveGeometry(area, ec);
                ec.Target.SizeChanged += (s, e) => SetSCurveGeometry(area, ec);
            }
        }

        public static void RedrawAllSCurves(GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area)
        {
            foreach (var ec0 in area.EdgesList.Values)
            {
                if (ec0 is not EdgeControl ec) continue;
                // Only edges already switched to manual drawing are touched, and no handlers are
                // added here, so repeated calls add no subscriptions.
                if (!ec.ManualDrawing) continue;
                SetSCurveGeometry(area, ec);
            }
        }

        private static void SetSCurveGeometry(GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area, EdgeControl ec)
        {
            // GetPosition is the top-left corner, so the centres below add half the rendered size.
            Point s = ec.Source.GetPosition();
            Point t = ec.Target.GetPosition();
            Size sSz = new(ec.Source.ActualWidth, ec.Source.ActualHeight);
            Size tSz = new(ec.Target.ActualWidth, ec.Target.ActualHeight);

            Point sC = new(s.X + sSz.Width / 2, s.Y + sSz.Height / 2);
            Point tC = new(t.X + tSz.Width / 2, t.Y + tSz.Height / 2);

            // 1) 方向優先判斷（以 w/h 的 45° 比例）
            var (sSide, tSide) = ChoosePortSides45(sC, tC);

            // 2) 為左右偏移做「同側編號」與面積修正
            GetSideSlotIndex(area, ec.Source, sSide, ec, out int sIdx, out int sCount);
            GetSideSlotIndex(area, ec.Target, tSide, ec, out int tIdx, out int tCount);

            // Slots are centred on the side midpoint: with 3 edges on a side, indices 0, 1 and 2
            // give offsets -25, 0 and +25 px, and a lone edge gets 0.
            double sOffset = (sCount > 1) ? (sIdx - (sCount - 1) / 2.0) * PORT_SPACING : 0;
            double tOffset = (tCount > 1) ? (tIdx - (tCount - 1) / 2.0) * PORT_SPACING : 0;

            // 3) 端點（使用 + offset）
            Point p0 = AnchorForSide(s, sSz, sSide, sOffset, out var t0); // 起點外切法向
            Point p3 = AnchorForSide(t, tSz, tSide, tOffset, out var t1); // 終點外切法向

            // 4) 建立貝茲（把手長度依距離決定），插入避障
            double dPts = (p3 - p0).Length;
            // Endpoints under 1 px apart get a straight line with an arrow, which also keeps the
            // later direction normalisation away from a near-zero vector.
            if (dPts < 1)
            {
                ec.SetEdgePathManually(GeometryFromLineWithArrow(p0, p3, ARROW_SIZE));
                return;
            }

            // 計算平行邊的編號與總數
            GetParallelInfo(area, ec, out int index, out int count);

            // t1 points out of the target; negating it gives the arrival direction, and
            // BuildGeometryWithAvoidance subtracts it back so the last handle sits outside the
            // target side.
            Vector tIn = -t1;
            // c1used and c2used are the control points of the final segment drawn, so the arrow
            // uses the real end tangent whether one or two segments were produced.
            var geom = BuildGeometryWithAvoidance(area, ec.Source, ec.Target, p0, t0, p3, tIn, out Point c1used, out Point c2used);

            // 箭頭依「弧上最後一段」切線
            var headGeom = MakeArrowHeadCurvedByK(c1used, c2used, p3, ARROW_SIZE, ARROW_MAX_BIAS_DEG);
            // The edge becomes one PathGeometry holding the open curve figures plus one closed,
            // filled triangle.
            foreach (var f in headGeom.Figures) geom.Figures.Add(f);

            ec.SetEdgePathManually(geom);
        }


        /// <summary>
        /// Horizontal sides are chosen (Right to Left, or Left to Right when the target lies left)
        /// unless |dy| exceeds 1.6·|dx|, in which case Bottom to Top or the reverse is chosen.
        /// Example: dx 70, dy 100 gives 70 &gt;= 62.5, so Right/Left; dx 50, dy 100 gives
        /// Bottom/Top. Coincident centres fall to Right/Left.
        /// </summary>
        private static (PortSide sSide, PortSide tSide) ChoosePortSides45(Point sC, Point tC)
        {
            double dx = tC.X - sC.X;
            double dy = tC.Y - sC.Y;

            double ax = Math.Abs(dx);
            double ay = Math.Abs(dy);

            bool horizPreferred =
                ax >= ay * 0.625;

            // When horizPreferred is false, ax < 0.625·ay already implies ay > 1.6·ax, so this
            // branch is taken exactly when horizPreferred is false.
            if (!horizPreferred && ay >= ax * HORIZ_PRIORITY)
            {
                var s = dy >= 0 ? PortSide.Bottom : PortSide.Top;
                var t = dy >= 0 ? PortSide.Top : PortSide.Bottom;
                return (s, t);
            }
            else
            {
                var s = dx >= 0 ? PortSide.Right : PortSide.Left;
                var t = dx >= 0 ? PortSide.Left : PortSide.Right;
                return (s, t);
            }
        }

        /// <summary>
        /// Returns the midpoint of the given side of the box at tl, shifted along that side by
        /// offset, plus the unit outward normal. Example: tl (100,50), size 80×40, Right, offset
        /// -25 gives (180,45) and (1,0).
        /// </summary>
        private static Point AnchorForSide(Point tl, Size size, PortSide side, double offset, out Vector tangentOutward)
        {
            switch (side)
            {
                case PortSide.Left:
                    tangentOutward = new Vector(-1, 0);
                    return new Point(tl.X, tl.Y + size.Height / 2 + offset);
                case PortSide.Right:
                    tangentOutward = new Vector(1, 0);
                    return new Point(tl.X + size.Width, tl.Y + size.Height / 2 + offset);
                case PortSide.Top:
                    tangentOutward = new Vector(0, -1);
                    return new Point(tl.X + size.Width / 2 + offset, tl.Y);
                default:
                case PortSide.Bottom:
                    tangentOutward = new Vector(0, 1);
                    return new Point(tl.X + size.Width / 2 + offset, tl.Y + size.Height);
            }
        }

        /// <summary>
        /// Used for near-coincident endpoints: one straight segment plus a triangle pointing from a
        /// to b.
        /// </summary>
        private static PathGeometry GeometryFromLineWithArrow(Point a, Point b, double arrowSize)
        {
            var fig = new PathFigure { StartPoint = a, IsFilled = false, IsClosed = false };
            fig.Segments.Add(new LineSegment(b, true));
            var pg = new PathGeometry();
            pg.Figures.Add(fig);

            var head = MakeArrowHead(a, b, arrowSize);
            foreach (var f in head.Figures) pg.Figures.Add(f);
            return pg;
        }

        private static PathGeometry MakeArrowHead(Point from, Point tip, double size)
        {
            var d = tip - from;
            double dLen = d.Length;
            // A zero-length direction has its length forced to 1, avoiding a divide by zero; the
            // triangle then collapses onto the tip.
            if (dLen < 1e-6) dLen = 1;
            d /= dLen;
            var left = new Vector(-d.Y, d.X);
            var basePoint = tip - d * size;
            // The triangle is size long and 1.2·size wide at its base, which is 10 px by 12 px
            // with ARROW_SIZE.
            var p1 = basePoint + left * (size * 0.6);
            var p2 = basePoint - left * (size * 0.6);

            var fig = new PathFigure { StartPoint = tip, IsClosed = true, IsFilled = true };
            fig.Segments.Add(new LineSegment(p1, true));
            fig.Segments.Add(new LineSegment(p2, true));
            var pg = new PathGeometry();
            pg.Figures.Add(fig);
            return pg;
        }

        // 取 source/target 間平行邊排序後的編號
        private static void GetParallelInfo(GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area, EdgeControl ec, out int index, out int count)
        {
            // Collects every edge joining the same two vertices in either direction, ordered by
            // hash code so each edge keeps one position while it lives; index is -1 if ec is not
            // in EdgesList.
            var s = ec.Source.Vertex; var t = ec.Target.Vertex;
            var list = area.EdgesList.Values.OfType<EdgeControl>()
                           .Where(e => (e.Source.Vertex == s && e.Target.Vertex == t) ||
                                       (e.Source.Vertex == t && e.Target.Vertex == s))
                           .OrderBy(e => e.GetHashCode()) // 固定排序
                           .ToList();
            count = list.Count;
            index = list.IndexOf(ec);
        }
        // 「同一個 node + 同一側」的出線，由內而外編號
        private static void GetSourcePortIndex(
            GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area,
            EdgeControl ec, PortSide sSide, out int index, out int count)
        {
            // Takes only outgoing edges of ec's source whose chosen source side equals sSide,
            // ordered by the target's coordinate along that side.
            var list = area.EdgesList.Values.OfType<EdgeControl>()
                .Where(e =>
                {
                    if (e.Source.Vertex != ec.Source.Vertex) return false;
                    var (a, _) = ChoosePortSides45(CenterOf(e.Source), CenterOf(e.Target));
                    return a == sSide;
                })
                .OrderBy(e => PerpCoord(CenterOf(e.Target), sSide)) // 依目標位置排序
                .ToList();

            count = list.Count;
            index = list.IndexOf(ec);
        }

        private static void GetTargetPortIndex(
            GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area,
            EdgeControl ec, PortSide tSide, out int index, out int count)
        {
            // Mirror of the source version: incoming edges of ec's target on tSide, ordered by the
            // source's coordinate along that side.
            var list = area.EdgesList.Values.OfType<EdgeControl>()
                .Where(e =>
                {
                    if (e.Target.Vertex != ec.Target.Vertex) return false;
                    var (_, b) = ChoosePortSides45(CenterOf(e.Source), CenterOf(e.Target));
                    return b == tSide;
                })
                .OrderBy(e => PerpCoord(CenterOf(e.Source), tSide))
                .ToList();

            count = list.Count;
            index = list.IndexOf(ec);
        }

        private static Point CenterOf(VertexControl vc)
        {
            var tl = vc.GetPosition();
            return new Point(tl.X + vc.ActualWidth / 2, tl.Y + vc.ActualHeight / 2);
        }

        // 左右側看 y、上下側看 x
        private static double PerpCoord(Point p, PortSide side) =>
            (side == PortSide.Left || side == PortSide.Right) ? p.Y : p.X;


        private static void GetSideSlotIndex(
            GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area,
            VertexControl node, PortSide side, EdgeControl current,
            out int index, out int count)
        {
            // Gathers every edge touching node, as source or target, whose side chosen at that end
            // equals side, so incoming and outgoing edges share one slot sequence.
            var list = area.EdgesList.Values.OfType<EdgeControl>()
                .Where(ec =>
                {
                    // ReferenceEquals compares control instances; a self-loop matches only the
                    // first branch.
                    if (ReferenceEquals(ec.Source, node))
                    {
                        var sC = CenterOf(ec.Source); var tC = CenterOf(ec.Target);
                        var (a, _) = ChoosePortSides45(sC, tC);
                        return a == side;
                    }
                    else if (ReferenceEquals(ec.Target, node))
                    {
                        var sC = CenterOf(ec.Source); var tC = CenterOf(ec.Target);
                        var (_, b) = ChoosePortSides45(sC, tC);
                        return b == side;
                    }
                    return false;
                })
                // 用「對端中心沿落點邊的座標」做排序（ex: 右側 -> y, 左側 -> y, 上側 -> x, 下側 -> x）
                .OrderBy(ec =>
                {
                    // Sorting by the far vertex's coordinate along the side makes slot order
                    // follow neighbour order, so the top or leftmost neighbour gets the most
                    // negative offset.
                    var other = ReferenceEquals(ec.Source, node) ? ec.Target : ec.Source;
                    var oC = CenterOf(other);
                    return PerpCoord(oC, side);
                })
                .ToList();

            count = list.Count;
            index = list.IndexOf(current);
        }


        private static double Clamp(double v, double lo, double hi) => v < lo ? lo : (v > hi ? hi : v);


        /// <summary>
        /// Works from the final Bézier's end derivatives: tRaw is P'(1) = 3(p3 − c2) and bRaw is
        /// P''(1), so curvMag equals |P'×P''|/|P'|³, the curvature at p3 plus a tiny epsilon.
        /// </summary>
        private static PathGeometry MakeArrowHeadCurvedByK(Point c1, Point c2, Point p3, double size, double maxBiasDeg)
        {
            // 弧上最後一段：c2 -> p3，方向（可代表P'(1)或接近它）
            Vector tRaw = (p3 - c2) * 3.0;
            double len = tRaw.Length;
            if (len < 1e-6) len = 1;  // 防呆

            Vector t = tRaw / len;

            // 曲率（帶符號）：κ = (T_x*B_y - T_y*B_x) / (len^2 + 1e-6)
            // 其中 B = P''(1) = 6*(p3 - 2*c2 + c1)
            Vector bRaw = new Vector(
                6.0 * (p3.X - 2.0 * c2.X + c1.X),
                6.0 * (p3.Y - 2.0 * c2.Y + c1.Y)
            );

            double curl = t.X * bRaw.Y - t.Y * bRaw.X;
            double curvMag = Math.Abs(curl) / ((len * len) + 1e-6);

            // 把曲率轉為「角度偏差」（上限 maxBiasDeg）
            double sign = -Math.Sign(curl);
            double biasRad = 0;
            // Below 1e-4 the arrow follows the plain tangent. Otherwise the tilt is curvMag·40
            // radians capped at maxBiasDeg: curvature 0.002 gives 0.08 rad (about 4.6°), and the
            // 12° cap of 0.209 rad is reached from about 0.0052.
            if (curvMag >= 1e-4)
            {
                biasRad = sign * Math.Min(maxBiasDeg * Math.PI / 180.0, curvMag * 40.0);
            }

            // 旋轉切線方向
            double cos = Math.Cos(biasRad), sin = Math.Sin(biasRad);
            // This is a 2D rotation of t by biasRad; the base then sits size back along d with
            // half-width 0.55·size, which is 5.5 px for size 10.
            var d = new Vector(t.X * cos - t.Y * sin, t.X * sin + t.Y * cos);
            var perp = new Vector(-d.Y, d.X);

            // 畫箭頭（與曲線末端切線一致）
            var basePoint = p3 - d * size;
            var p1 = basePoint + perp * (size * 0.55);
            var p2 = basePoint - perp * (size * 0.55);

            var fig = new PathFigure { StartPoint = p3, IsClosed = true, IsFilled = true };
            fig.Segments.Add(new LineSegment(p1, true));
            fig.Segments.Add(new LineSegment(p2, true));
            var pg = new PathGeometry();
            pg.Figures.Add(fig);
            return pg;
        }


        // === 避障：分段弧 ===
        // 若需要避障，會把中間轉折點塞進弧線
        private static PathGeometry BuildGeometryWithAvoidance(
            GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area,
            VertexControl srcVc, VertexControl dstVc,
            Point p0, Vector t0, Point p3, Vector tIn,
            out Point c1Used, out Point c2Used
        )
        {
            // 1) 先算障礙盒
            var rects = GetObstacleRects(area, srcVc, dstVc);

            double b = Clamp((p3 - p0).Length * HANDLE_FACTOR, HANDLE_MIN, HANDLE_MAX);

            // 基本把手（先一套直衝）
            var c1 = p0 + t0 * b;
            // Subtracting tIn places c2 outside the target side, so the curve leaves and enters
            // perpendicular to both boxes.
            var c2 = p3 - tIn * b;

            // The plain curve is kept when none of its samples lands in another vertex's inflated
            // box.
            if (!GeometryHitsRects(p0, c1, c2, p3, rects))
            {
                // 不撞：單段
                c1Used = c1; c2Used = c2;
                var fig1 = new PathFigure { StartPoint = p0, IsClosed = false, IsFilled = false };
                fig1.Segments.Add(new BezierSegment(c1, c2, p3, true));
                var pg1 = new PathGeometry();
                pg1.Figures.Add(fig1);
                return pg1;
            }

            // 沿著端點直線的法向偏移搜尋
            var dir = p3 - p0; dir.Normalize();
            var perp = new Vector(-dir.Y, dir.X);

            // All positive-side offsets are tried nearest first before any negative one, so the
            // result is the smallest clear bulge on the +perp side, then on the other side.
            foreach (int sign in new[] { +1, -1 })
            {
                for (double off = AVOID_STEP; off <= AVOID_MAX; off += AVOID_STEP)
                {
                    // The detour passes through the chord midpoint shifted sideways by off.
                    var mid = new Point(
                        (p0.X + p3.X) * 0.5 + perp.X * off * sign,
                        (p0.Y + p3.Y) * 0.5 + perp.Y * off * sign
                    );

                    var U1 = (p0 + t0 * b); // 起段把手（已外推）
                    // U2 and V1 lie on opposite sides of mid along dir at equal distance b, so
                    // both segments share the tangent at mid and the join is smooth.
                    var U2 = (mid - dir * b); // 起段終點把手
                    var V1 = (mid + dir * b); // 終段起點把手
                    var V2 = (p3 - tIn * b); // 終段把手（已外推）

                    // 2) 兩段都檢查障礙盒
                    bool seg1Hit = GeometryHitsRects(p0, U1, U2, mid, rects);
                    bool seg2Hit = GeometryHitsRects(mid, V1, V2, p3, rects);

                    // Both halves must be clear; they become separate figures, the second starting
                    // at mid.
                    if (!seg1Hit && !seg2Hit)
                    {
                        // 箭頭基於弧上最後段 V1->V2->p3
                        // 用 V1、V2 來構出「真正最後段的切線」比較一致
                        var geom = new PathGeometry();
                        var fig1 = new PathFigure { StartPoint = p0, IsClosed = false, IsFilled = false };
                        fig1.Segments.Add(new BezierSegment(U1, U2, mid, true));
                        var fig2 = new PathFigure { StartPoint = mid, IsClosed = false, IsFilled = false };
                        fig2.Segments.Add(new BezierSegment(V1, V2, p3, true));
                        geom.Figures.Add(fig1);
                        geom.Figures.Add(fig2);

                        c1Used = V1; // 外部箭頭若需切線，回傳最後段實際使用的控制點
                        c2Used = V2;
                        return geom;
                    }
                }
            }

            // 兜底：回單段
            c1Used = c1; c2Used = c2;
            var figf = new PathFigure { StartPoint = p0, IsClosed = false, IsFilled = false };
            figf.Segments.Add(new BezierSegment(c1, c2, p3, true));
            var pgf = new PathGeometry();
            pgf.Figures.Add(figf);
            return pgf;

        }

        // === 蒐集障礙盒（嚴格排除 srcVc/dstVc） ===
        private static IEnumerable<Rect> GetObstacleRects(
     GraphArea<DataVertex, DataEdge, BidirectionalGraph<DataVertex, DataEdge>> area,
     VertexControl excludeA, VertexControl excludeB)
        {
            // Every vertex except the two endpoints is an obstacle, each box inflated by
            // AVOID_MARGIN per edge: a 100×40 box becomes 124×64 around the same centre.
            foreach (var vc in area.VertexList.Values)
            {
                if (ReferenceEquals(vc, excludeA) || ReferenceEquals(vc, excludeB))
                    continue;

                var tl = vc.GetPosition();
                var r = new Rect(tl, new Size(vc.ActualWidth, vc.ActualHeight));
                r.Inflate(AVOID_MARGIN, AVOID_MARGIN);
                // yield makes this lazy: each enumeration re-reads positions and sizes, and
                // GeometryHitsRects enumerates it once per sample.
                yield return r;
            }
        }

        // === Cubic Bezier 評估 ===
        private static Point BezierPoint(Point p0, Point c1, Point c2, Point p3, double t)
        {
            // This is the Bernstein form of the cubic; at t = 0.5 the weights are 1/8, 3/8, 3/8
            // and 1/8.
            double u = 1 - t;
            double tt = t * t, uu = u * u;
            double x = uu * u * p0.X
                     + 3 * uu * t * c1.X
                     + 3 * u * tt * c2.X
                     + tt * t * p3.X;
            double y = uu * u * p0.Y
                     + 3 * uu * t * c1.Y
                     + 3 * u * tt * c2.Y
                     + tt * t * p3.Y;
            return new Point(x, y);
        }

        // 沿曲線取樣，只要有任一點落在障礙盒裡就當作「撞到」
        private static bool GeometryHitsRects(Point p0, Point c1, Point c2, Point p3,
                                              IEnumerable<Rect> rects)
        {
            const int SAMPLES = 32;
            // The 33 samples at t = 0, 1/32, …, 1 include both endpoints, which lie on the source
            // and target and so are never obstacles; collisions are judged only at these points.
            for (int i = 0; i <= SAMPLES; i++)
            {
                var pt = BezierPoint(p0, c1, c2, p3, i / (double)SAMPLES);
                if (rects.Any(r => r.Contains(pt)))
                    return true;
            }
            return false;
        }
    }

}
