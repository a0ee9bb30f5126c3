// Stand-in for MaterialDesignThemes.Wpf: PackIcon draws the Material Design icon of its Kind
// (geometry from the served Material.Icons package) in its Foreground brush.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Material.Icons;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
[assembly: XmlnsPrefix("http://materialdesigninxaml.net/winfx/xaml/themes", "materialDesign")]

namespace MaterialDesignThemes.Wpf
{
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new FrameworkPropertyMetadata(default(PackIconKind), FrameworkPropertyMetadataOptions.AffectsRender));

        static PackIcon()
        {
            WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            ForegroundProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        /// <summary>The icons are drawn on a 24 x 24 grid, scaled to the control's size.</summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var kind = Enum.Parse<MaterialIconKind>(Kind.ToString());
            var geometry = Geometry.Parse(MaterialIconDataProvider.GetData(kind));
            double scale = Math.Min(ActualWidth, ActualHeight) / 24.0;
            drawingContext.PushTransform(new ScaleTransform(scale, scale));
            drawingContext.DrawGeometry(Foreground, null, geometry);
            drawingContext.Pop();
        }
    }

    /// <summary>The icons the app shows, named as in Material Design Icons.</summary>
    public enum PackIconKind
    {
        /// <summary>
        /// This stub has only these kinds, whereas Material Design in XAML's PackIconKind has
        /// thousands. Each name must also exist in Material.Icons, or Enum.Parse throws while
        /// rendering.
        /// </summary>
        Alert, ArrowCollapseVertical, ArrowLeft, ArrowLeftCircle, ArrowRight, ArrowRightCircle, Asterisk, Camera, CartOutline,
        CheckCircle, CheckboxMarkedCircle, Chip, Circle, CircleOutline, CloseCircle, Cog, ContentCopy,
        ContentPaste, DataMatrix, DatabaseArrowUp, DatabaseSync, DeathStarVariant, Delete, DesktopClassic,
        Email, Export, Eye, EyeCheck, FileExport, FileImport, HelpCircle, History, Import, Information, Magnify, MicrosoftTeams,
        PackageVariant, Printer3dNozzle, Refresh, Reload, RobotIndustrial, ScissorsCutting, ScrewMachineFlatTop,
        SelectPlace, StickerText, Stop, Stove, Submarine, TextSearch, Tools, ToyBrick, WebBox,
    }
}
