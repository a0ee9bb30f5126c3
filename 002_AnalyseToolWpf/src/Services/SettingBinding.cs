using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Markup;

namespace AnalyseToolWpf.Services
{
    // XAML에서 쓸 확장
    [MarkupExtensionReturnType(typeof(object))]
    public sealed class BindExtension : MarkupExtension
    {
        [ConstructorArgument("settingsPath")]
        public string SettingsPath { get; set; }

        [DefaultValue(BindingMode.TwoWay)]
        public BindingMode Mode { get; set; } = BindingMode.TwoWay;

        [DefaultValue(UpdateSourceTrigger.PropertyChanged)]
        public UpdateSourceTrigger UpdateSourceTrigger { get; set; } = UpdateSourceTrigger.PropertyChanged;

        public BindExtension() { }
        public BindExtension(string settingsPath) { SettingsPath = settingsPath; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Thrown while the XAML loads when the binding has no path.
            if (string.IsNullOrWhiteSpace(SettingsPath)) throw new ArgumentNullException(nameof(SettingsPath));

            // Each use of the extension creates its own node, which subscribes to the static
            // Changed event weakly, so it lives only as long as the binding that holds it.
            var node = new SettingsNode(SettingsPath);
            var b = new Binding("Value")
            {
                Source = node,
                Mode = Mode,
                UpdateSourceTrigger = UpdateSourceTrigger,
                Converter = SettingsValueConverter.Instance
            };
            return b.ProvideValue(serviceProvider);
        }
    }

    // SettingsPath에 해당하는 값을 보관하는 노드
    public sealed class SettingsNode : INotifyPropertyChanged
    {
        private readonly string _path;

        public SettingsNode(string path)
        {
            _path = path;

            // 경로에 해당하는 변경만 반영
            // The static event holds the node only weakly; the handler removes itself once the
            // node is gone.
            var weak = new WeakReference<SettingsNode>(this);
            EventHandler<SettingsChangedEventArgs> handler = null;
            handler = (s, e) => { if (weak.TryGetTarget(out var node)) node.OnSettingsChanged(s, e); else Settings.Changed -= handler; };
            Settings.Changed += handler;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Raise(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private void OnSettingsChanged(object sender, SettingsChangedEventArgs e)
        {
            // The path is compared without case, yet lookups in the JSON are case-sensitive, so
            // "A.b" and "a.b" can both fire for the same key.
            if (string.Equals(e.Path, _path, StringComparison.OrdinalIgnoreCase))
                Raise(nameof(Value));
        }

        public object Value
        {
            get
            {
                // Hands back the raw JToken; the converter turns it into the control's type.
                return Settings.GetToken(_path);
            }
            set
            {
                // 값 쓰기 → Settings.Changed가 발생하고, 이 Node의 OnSettingsChanged가 받아 PropertyChanged 일으켜 UI가 갱신됨
                Settings.SetPath(_path, value);
            }
        }
    }

    // JToken ↔ CLR 변환기
    public sealed class SettingsValueConverter : IValueConverter
    {
        public static readonly SettingsValueConverter Instance = new SettingsValueConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var tok = value as JToken;

            // "Nullable of TargetType" 여부
            bool targetIsNullable = Nullable.GetUnderlyingType(targetType) != null;
            Type t = targetIsNullable ? Nullable.GetUnderlyingType(targetType) : targetType;

            // Missing or null values become null for nullable targets and default(T) otherwise,
            // e.g. 0 for int and false for bool.
            if (tok == null || tok.Type == JTokenType.Null || tok.Type == JTokenType.Undefined)
            {
                // null/undefined → nullable이면 null, 아니면 비어있는 기본값
                return targetIsNullable ? null : GetDefault(t);
            }

            try
            {
                object o = tok.ToObject(t);
                return o ?? (targetIsNullable ? null : GetDefault(t));
            }
            catch
            {
                return targetIsNullable ? null : GetDefault(t);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // 여기선 TwoWay 바인딩이지만 값 저장은 SettingsNode.Value에서 처리하니 그대로 반환
            return value;
        }

        private static object GetDefault(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;
    }
}
