/*
 * Writes log lines to one file per day in a given directory without blocking the caller. Write
 * only enqueues; a dedicated background thread drains the queue and appends each line. Flush polls
 * until the queue is empty, and Shutdown closes the queue and waits briefly for the worker.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace AnalyseToolWpf.Logging.Sinks
{
    public sealed class AsyncFileSink : ILogSink
    {
        private readonly string _dir;
        private readonly BlockingCollection<string> _queue;
        private readonly Thread _worker;

        public AsyncFileSink(string logDirectory)
        {
            _dir = logDirectory;
            Directory.CreateDirectory(_dir);

            _queue = new BlockingCollection<string>(new ConcurrentQueue<string>());
            _worker = new Thread(WorkerLoop) { IsBackground = true, Name = "AsyncFileSink" };
            _worker.Start();
        }

        public void Write(LogEvent e, string formattedLine)
        {
            // After Shutdown has completed adding, new lines are silently dropped.
            if (_queue.IsAddingCompleted) return;
            _queue.Add(formattedLine);
        }

        public void Flush()
        {
            // simán megvárjuk, hogy a queue kiürüljön (best effort)
            while (_queue.Count > 0) System.Threading.Thread.Sleep(10);
        }

        public void Shutdown()
        {
            try
            {
                _queue.CompleteAdding();
                // Waits at most 1500 ms; the worker is a background thread, so it cannot keep the
                // process alive after that.
                _worker.Join(1500);
            }
            catch { }
        }

        private void WorkerLoop()
        {
            foreach (var line in _queue.GetConsumingEnumerable())
            {
                try
                {
                    // The date is taken for every line, so lines written after midnight go into
                    // the next day's file.
                    var file = Path.Combine(_dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log");
                    File.AppendAllText(file, line + Environment.NewLine);
                }
                catch
                {
                    // írás ne akasszon meg mindent
                }
            }
        }
    }
}
