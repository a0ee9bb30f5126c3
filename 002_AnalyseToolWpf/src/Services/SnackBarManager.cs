/*
 * Routes snackbar requests through one shared SnackBarState whose queue and MessageType views can
 * bind to. Each request logs, sets MessageType (raising PropertyChanged only on a real change),
 * then enqueues the content with its own duration. The text overload first clears pending messages
 * when the front one differs, so a new text replaces those still waiting.
 */
using AnalyseToolWpf.Logging;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AnalyseToolWpf.Services
{
    public static class SnackBarHelper
    {
        public static SnackBarState Instance { get; } = new();

        public static void ShowSnackBar(object sender, string message, SnackBarMessageType messageType = SnackBarMessageType.None, int seconds = 1)
            => Instance.ShowSnackBar(sender, message, messageType, seconds);

        public static void ShowSnackBar(object sender, object customContent, SnackBarMessageType messageType = SnackBarMessageType.None, int seconds = 1)
            => Instance.ShowSnackBar(sender, customContent, messageType, seconds);
    }

    public class SnackBarState : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public SnackBarMessageType MessageType
        {
            get => _messageType;
            private set { if (_messageType != value) { _messageType = value; OnPropertyChanged(); } }
        }

        /// <summary>
        /// The one-second default is unused here because every Enqueue passes its own duration;
        /// DiscardDuplicates drops repeats.
        /// </summary>
        public SnackbarMessageQueue Queue { get; } = new(TimeSpan.FromSeconds(1.0)) { DiscardDuplicates = true };

        public void ShowSnackBar(object sender, string message, SnackBarMessageType messageType = SnackBarMessageType.None, int seconds = 1)
        {
            LogManager.For("App").Info("SnackBar", "Show SnackBar");

            MessageType = messageType;
            var content = Queue.QueuedMessages;
            if (content != null && content.Count > 0)
            {
                // Compares the front message's text with the new one; if they match, nothing is
                // cleared.
                if (Queue.QueuedMessages[0].Content.ToString() != message)
                    Queue.Clear();
            }

            Queue.Enqueue(message, null, null, null, false, false, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Custom content is queued behind whatever is pending, with no clearing.
        /// </summary>
        public void ShowSnackBar(object sender, object customContent, SnackBarMessageType messageType = SnackBarMessageType.None, int seconds = 1)
        {
            LogManager.For("App").Info("SnackBar", "Show SnackBar");
            MessageType = messageType;
            Queue.Enqueue(customContent, null, null, null, false, false, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Starts at Info, so the first call with the default None raises PropertyChanged.
        /// </summary>
        private SnackBarMessageType _messageType = SnackBarMessageType.Info;

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
