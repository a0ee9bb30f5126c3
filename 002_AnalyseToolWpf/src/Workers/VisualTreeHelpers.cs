/*
 * Helpers for finding elements in the WPF visual tree and scrolling to them. FindChild searches
 * depth-first for a descendant by type and, optionally, by name. GetListBoxItem forces a ListBox
 * to produce the container for an index. The two scroll methods queue their work at Background
 * priority so that containers exist and layout is done before positions are read. One jumps to the
 * item's left edge, and the other eases toward centring the item with a per-frame animation.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Threading;

namespace AnalyseToolWpf.Workers;

public static class VisualTreeHelpers
{
    /// <summary>
    /// FindChild
    /// </summary>
    public static T? FindChild<T>(DependencyObject? parent, string? childName = null) where T : DependencyObject
    {
        if (parent == null)
            return null;

        int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

        for (int i = 0; i < childrenCount; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);

            // A child of the right type but the wrong name does not end the search, because its
            // subtree is still searched below.
            if (child is T typedChild)
            {
                if (string.IsNullOrEmpty(childName))
                    return typedChild;

                if (child is FrameworkElement element && element.Name == childName)
                    return typedChild;
            }
            // Each child's whole subtree is searched before the next sibling, so the first match
            // in that order is returned, which is not necessarily the shallowest one.
            var result = FindChild<T>(child, childName);
            if (result != null)
                return result;
        }

        return null;
    }

    /// <summary>
    /// Bizonyos Indexű elemhez hozzáférsz
    /// </summary>
    public static ListBoxItem GetListBoxItem(ListBox listBox, int index)
    {
        // Containers are created during layout. UpdateLayout runs layout at once so that
        // ContainerFromIndex can find them.
        if (listBox.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
        {
            // Force generation
            listBox.UpdateLayout();
        }

        // With virtualization, items outside the viewport can still have no container after
        // layout, which is why the scroll-into-view retry follows.
        var item = listBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;

        // Fallback: If item is null, scroll into view
        if (item == null)
        {
            // Items[index] throws for an index outside the item range. If no container appears
            // even after scrolling, the returned item is null.
            listBox.ScrollIntoView(listBox.Items[index]);
            listBox.UpdateLayout();
            item = listBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
        }

        return item;
    }

    /// <summary>
    /// Selecting the item and running layout first lets the container exist before the queued step
    /// reads its position.
    /// </summary>
    public static void ScrollItemIntoView(ScrollViewer scrollViewer, ListBox listBox, object item)
    {
        // Select item
        listBox.SelectedItem = item;

        // Ensure layout & container generation
        listBox.UpdateLayout();

        // Scroll after layout
        listBox.Dispatcher.BeginInvoke(new Action(() =>
        {
            // If the item has no container, nothing scrolls.
            if (listBox.ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement container)
            {
                // TransformToAncestor throws if scrollViewer is not an ancestor of the container.
                var transform = container.TransformToAncestor(scrollViewer);
                var point = transform.Transform(new Point(0, 0));

                // Horizontal scroll; the point is relative to the viewport, so it is added to the
                // current offset.
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + point.X);
            }
        }), System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Does not change the selection, and measures the item relative to the ListBox.
    /// </summary>
    public static void ScrollToCenterOfItem_Horizontal(ScrollViewer scrollViewer, ListBox listBox, object item, double durationMs = 300)
    {
        listBox.Dispatcher.BeginInvoke(new Action(() =>
        {
            if (listBox.ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement container)
            {
                // Convert to center coordinates of the item
                var transform = container.TransformToAncestor(listBox);
                var point = transform.Transform(new Point(0, 0));
                // For example, an item at X 500 with width 100 has its centre at 550. With a
                // viewport of 400, the target offset is 550 - 200 = 350.
                double itemCenterX = point.X + container.ActualWidth / 2;

                // Calculate ideal horizontal offset (screen center)
                double targetHorizontalOffset = itemCenterX - scrollViewer.ViewportWidth / 2;

                // Limit to valid scroll range
                double maxScroll = scrollViewer.ExtentWidth - scrollViewer.ViewportWidth;
                // When the content is narrower than the viewport there is nothing to scroll, so
                // the range collapses to 0.
                if (maxScroll < 0) maxScroll = 0;

                // Clamps the target into the range 0 to maxScroll. For example, a target of 350
                // with maxScroll 300 becomes 300, and a target of -40 becomes 0.
                targetHorizontalOffset = Math.Max(0, Math.Min(targetHorizontalOffset, maxScroll));

                // Smooth animation
                AnimateScrollHorizontal(scrollViewer, scrollViewer.HorizontalOffset, targetHorizontalOffset, durationMs);
            }
        }), System.Windows.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Animates through CompositionTarget.Rendering, which fires once per rendered frame. Each
    /// frame sets the offset from the elapsed time, so the duration does not depend on the frame
    /// rate.
    /// </summary>
    private static void AnimateScrollHorizontal(ScrollViewer scrollViewer, double from, double to, double durationMs)
    {
        double currentTime = 0;
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();

        // The handler is declared before it is assigned so that the lambda can unsubscribe itself.
        EventHandler? handler = null;
        handler = (s, e) =>
        {
            currentTime = stopwatch.Elapsed.TotalMilliseconds;
            // Progress is capped at 1, so the last frame lands exactly on the target offset.
            double progress = Math.Min(currentTime / durationMs, 1.0);

            // Easing: EaseInOutCubic
            double easedProgress = EaseInOutCubic(progress);
            double current = from + (to - from) * easedProgress;

            scrollViewer.ScrollToHorizontalOffset(current);

            if (progress >= 1.0)
            {
                // Unhooking on completion ends the per-frame callback for this animation.
                CompositionTarget.Rendering -= handler;
                stopwatch.Stop();
            }
        };

        CompositionTarget.Rendering += handler;
    }

    private static double EaseInOutCubic(double t)
    {
        // Speeds up over the first half and slows down over the second. t = 0.25 gives 0.0625, t =
        // 0.5 gives 0.5, and t = 0.75 gives 1 - 0.5³/2 = 0.9375.
        return t < 0.5 ? 4 * t * t * t : 1 - Math.Pow(-2 * t + 2, 3) / 2;
    }
}
