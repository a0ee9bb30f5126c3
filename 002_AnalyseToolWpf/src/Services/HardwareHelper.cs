/*
 * Switches WPF rendering for the whole process between the default mode, which allows hardware
 * acceleration, and software-only rendering.
 */
using System.Windows.Interop;
using System.Windows.Media;

namespace AnalyseToolWpf.Services
{
    /// <summary>
    /// HardwareAcceleration(硬體加速)
    /// </summary>
    public static class HardwareHelper
    {
        /// <summary>
        /// RenderMode.Default：使用系統默認渲染模式，啟用硬體加速。
        /// RenderMode.SoftwareOnly：僅使用軟體渲染，禁用硬體加速。
        /// </summary>
        public static void EnabledHardwareAcceleration(bool enable)
        {
            RenderOptions.ProcessRenderMode = enable ? RenderMode.Default : RenderMode.SoftwareOnly;
        }
    }
}
