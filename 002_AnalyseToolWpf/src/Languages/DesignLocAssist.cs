/*
 * Lets XAML mark up text-bearing elements so that, at design time only, their visible text is
 * rebuilt as Prefix + value + Suffix. All five attached properties share OnDesignPropChanged, so
 * changing any of them re-applies the affixes. When no Text, Content or Header value is attached,
 * the element's current text is reused after the previous affixes are stripped, which stops
 * repeated changes from stacking them. Known control types are handled directly, and any other
 * element is handled through reflection on properties named Text, Content or Header.
 */
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace AnalyseToolWpf.Languages
{
    public static class DesignLocAssist
    {
        #region Text / Content / Header

        /// <summary>
        /// Registered with a null default, so an element without this value falls back to its own
        /// current text in OnDesignPropChanged.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string),
                typeof(DesignLocAssist),
                new PropertyMetadata(null, OnDesignPropChanged));

        public static void SetText(DependencyObject element, string value) => element.SetValue(TextProperty, value);
        public static string GetText(DependencyObject element) => (string)element.GetValue(TextProperty);

        // ---------------------------------------------------------------------

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.RegisterAttached("Content", typeof(string),
                typeof(DesignLocAssist),
                new PropertyMetadata(null, OnDesignPropChanged));

        public static void SetContent(DependencyObject element, string value) => element.SetValue(ContentProperty, value);
        public static string GetContent(DependencyObject element) => (string)element.GetValue(ContentProperty);

        // ---------------------------------------------------------------------

        public static readonly DependencyProperty PrefixProperty =
            DependencyProperty.RegisterAttached("Prefix", typeof(string),
                typeof(DesignLocAssist),
                new PropertyMetadata(null, OnDesignPropChanged));

        public static void SetPrefix(DependencyObject element, string value) => element.SetValue(PrefixProperty, value);
        public static string GetPrefix(DependencyObject element) => (string)element.GetValue(PrefixProperty);

        //----------------------------------------------------------------------
        public static readonly DependencyProperty SuffixProperty =
            DependencyProperty.RegisterAttached("Suffix", typeof(string),
                typeof(DesignLocAssist),
                new PropertyMetadata(null, OnDesignPropChanged));

        public static void SetSuffix(DependencyObject element, string value) => element.SetValue(SuffixProperty, value);
        public static string GetSuffix(DependencyObject element) => (string)element.GetValue(SuffixProperty);

        #endregion

        #region Others
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.RegisterAttached("Header", typeof(string),
                typeof(DesignLocAssist),
                new PropertyMetadata(null, OnDesignPropChanged));

        public static void SetHeader(DependencyObject d, string value) => d.SetValue(HeaderProperty, value);
        public static string GetHeader(DependencyObject d) => (string)d.GetValue(HeaderProperty);

        #endregion
        #region Fun part
        /// <summary>
        /// Runs for whichever of the attached properties changed. In a running application it does
        /// nothing, so these properties only affect the designer.
        /// </summary>
        private static void OnDesignPropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!IsDesignMode(d)) return;

            // A missing affix counts as empty, so with no Prefix and no Suffix the text is written
            // back unchanged.
            var prefix = GetPrefix(d) ?? string.Empty;
            var suffix = GetSuffix(d) ?? string.Empty;
            // The control's own text already carries the affixes of the last run; they are taken
            // off before the current ones go on, so they are not doubled.
            var oldPrefix = (e.Property == PrefixProperty ? e.OldValue as string : prefix) ?? string.Empty;
            var oldSuffix = (e.Property == SuffixProperty ? e.OldValue as string : suffix) ?? string.Empty;
            // Strips the previous affixes only if both are actually present; otherwise the text is
            // kept whole. Example: with Suffix ":", Prefix changing from "* " to "> " and no Text
            // attached, "* Name:" becomes "Name" and then "> Name:".
            string Bare(string s) =>
                s.Length >= oldPrefix.Length + oldSuffix.Length && s.StartsWith(oldPrefix) && s.EndsWith(oldSuffix)
                    ? s.Substring(oldPrefix.Length, s.Length - oldPrefix.Length - oldSuffix.Length) : s;

            // ---- TextBlock ---------------------------------------------
            if (d is TextBlock tb)
            {
                // An attached Text value wins over the element's own text, so it always starts
                // from a known base.
                var txt = GetText(d) ?? Bare(tb.Text ?? string.Empty);
                tb.Text = prefix + txt + suffix;
                return;
            }

            // ---- HeaderedContentControl (GroupBox, Expander…) ---------
            if (d is HeaderedContentControl hc)
            {
                // No return here: a HeaderedContentControl is also a ContentControl, so it falls
                // through and its Content gets the same affixes.
                var header = GetHeader(d) ?? Bare(hc.Header as string ?? string.Empty);
                hc.Header = prefix + header + suffix;
            }

            // ---- ContentControl (Button, Label, CheckBox…) ------------
            if (d is ContentControl cc)
            {
                // Only string content is reused; non-string content counts as empty, so it is
                // replaced by the affixes alone.
                var content = GetContent(d) ?? Bare(cc.Content as string ?? string.Empty);
                cc.Content = prefix + content + suffix;
                return;
            }

            // ---- AccessText (Label access key wrapper) -----------------
            if (d is AccessText at)
            {
                var txt = GetText(d) ?? Bare(at.Text ?? string.Empty);
                at.Text = prefix + txt + suffix;
                return;
            }

            // ---- Any other type: generic attempt --------------------
            // When a property «Text» or «Content» / «Header» exists -> use them
            var type = d.GetType();

            // Reflection fallback for other element types. A writable Text property is used first,
            // and the method stops there.
            var textProp = type.GetProperty("Text");
            if (textProp != null && textProp.CanWrite)
            {
                var txt = GetText(d) ?? Bare(textProp.GetValue(d) as string ?? string.Empty);
                textProp.SetValue(d, prefix + txt + suffix);
                return;
            }

            // Content and Header are both applied when both exist, since this block does not
            // return.
            var contentProp = type.GetProperty("Content");
            if (contentProp != null && contentProp.CanWrite)
            {
                var content = GetContent(d) ?? Bare(contentProp.GetValue(d) as string ?? string.Empty);
                contentProp.SetValue(d, prefix + content + suffix);
            }

            // The property's value is read with "as string", so a Header that is not a string
            // counts as empty before the affixes are added.
            var headerProp = type.GetProperty("Header");
            if (headerProp != null && headerProp.CanWrite)
            {
                var header = GetHeader(d) ?? Bare(headerProp.GetValue(d) as string ?? string.Empty);
                headerProp.SetValue(d, prefix + header + suffix);
            }

            // Tries three checks in order and returns true on the first that holds. The element's
            // designer flag comes first. Next, the absence of a running Application counts as
            // design mode. Last, the flag is read from a fresh DependencyObject, and any exception
            // there also counts as design mode.
            static bool IsDesignMode(DependencyObject d)
            {
                try { if (DesignerProperties.GetIsInDesignMode(d)) return true; } catch { }
                try { if (System.Windows.Application.Current is null) return true; } catch { }
                try { return DesignerProperties.GetIsInDesignMode(new DependencyObject()); } catch { return true; }
            }

        }
        #endregion
    }
}
