// Stand-in for Silverlight's UI thread (System.Windows.Threading): one queue, which the plug-in runs
// to empty after each thing it does.
using System.Collections.Generic;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher UIThread = new Dispatcher();

        private readonly Queue<Action> _queue = new Queue<Action>();

        /// <summary>
        /// Returns no DispatcherOperation, unlike Silverlight.
        /// </summary>
        public void BeginInvoke(Action a) => _queue.Enqueue(a);

        internal void Run()
        {
            while (_queue.Count > 0)
            {
                _queue.Dequeue()();
            }
        }
    }
}
