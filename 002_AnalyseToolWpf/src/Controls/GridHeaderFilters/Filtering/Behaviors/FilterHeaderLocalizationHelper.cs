/*
 * Walks the visual tree under a root and finds every DataGrid at any depth. For each one, it asks
 * the header view model attached to each column to refresh itself, then forces the grid to redraw
 * and re-measure. Columns without a header view model are skipped by the null-conditional call.
 */
using AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Header;

using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace AnalyseToolWpf.Controls.GridHeaderFilters.Filtering.Behaviors {
    public static class FilterHeaderLocalizationHelper {
        public static void RefreshAll(DependencyObject root) {
            if (root == null) return;

            foreach (DataGrid grid in FindVisualChildren<DataGrid>(root))
                Refresh(grid);
        }

        public static void Refresh(DataGrid? grid) {
            if (grid == null) return;

            foreach (DataGridColumn column in grid.Columns)
                GridFiltering.GetHeaderVm(column)?.RefreshHeader();

            grid.InvalidateVisual();
            grid.UpdateLayout();
        }

        /// <summary>
        /// Depth-first and lazily yielded. It keeps descending below a match, so a DataGrid nested
        /// inside another grid's visual tree is found too.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject root) where T : DependencyObject {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);

                if (child is T typed)
                    yield return typed;

                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }
    }
}
