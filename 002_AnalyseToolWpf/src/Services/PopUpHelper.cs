/*
 * Shows and closes pop-ups through the shared PopUpHostService, either inside the host overlay or
 * in a separate ExternalWindow. When the Application ExtendWindow setting is true and the args
 * allow external mode, the pop-up opens directly in its own window. Otherwise a PopUpBaseLayer is
 * placed in the host, and it can later close itself or move into an external window.
 */
using AnalyseToolWpf.PopUps;
using System;

namespace AnalyseToolWpf.Services
{
    public static class PopUpHelper
    {
        public static PopUpHostService PopUpHostServiceInstance { get; } = new();

        public static event EventHandler<InternalPopUpArgs>? ShowPopUpEvent;
        public static event EventHandler? ClosePopUpEvent;

        public static void ShowPopUp(InternalPopUpArgs args)
        {
            // Чистим контент перед показом
            PopUpHostServiceInstance.Content = null;

            if (Settings.Get["Application"]?["ExtendWindow"]?.ToObject<bool>() == true
                && args.ExternalModeEnabled)
            {
                var external = new ExternalWindow(args);
                external.Show();
                // Resets the host and raises ClosePopUpEvent even though the overlay was not used
                // on this path.
                ClosePopUp();
            }
            else
            {
                PopUpHostServiceInstance.IsHitTestVisible = true;

                var popUp = new PopUpBaseLayer(args);
                popUp.PopUpCloseInvoke += (_, _) => ClosePopUp();
                popUp.PopUpOpenExternalInvoke += (_, _) =>
                {
                    var external = new ExternalWindow(args);
                    external.Show();
                    ClosePopUp();
                };

                PopUpHostServiceInstance.Content = popUp;
                ShowPopUpEvent?.Invoke(null, args);
            }
        }

        public static void ClosePopUp()
        {
            PopUpHostServiceInstance.Content = null;
            PopUpHostServiceInstance.IsHitTestVisible = false;
            ClosePopUpEvent?.Invoke(null, null);

            // Информируем GC, что крупные объекты не нужны
            GC.Collect();
            // CompactOnce applies to the next blocking full collection, so the second Collect is
            // the one that compacts the large object heap, after which the setting reverts.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }


    }
}
