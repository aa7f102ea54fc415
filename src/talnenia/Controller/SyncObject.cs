/*
 * Raises a named signal that handlers in this object react to, along with handlers in other
 * objects or processes that use the same event name. The constructor creates a named manual-reset
 * event and calls Start, which runs WaitForSignal on a task for every mode except Local. Depending
 * on the mode, Trigger calls handlers directly, sets the named event, or does both. Stop and
 * Dispose end the wait loop through a private exit event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using talnenia.Common;

namespace talnenia.Controller
{
    public class SyncObject : IDisposable
    {
        private EventWaitHandle _trigger;
        private EventWaitHandle _exit;
        private bool _isTriggered;
        private string _name;
        private bool _started;
        private SyncModeType _syncMode;

        /// <summary>
        /// The enum is not marked Flags, but its values act as bits: Both is 3, which is Local 1
        /// plus Global 2, so Trigger's two bit tests both match it.
        /// </summary>
        public enum SyncModeType
        {
            None,
            Local,
            Global,
            Both
        }

        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public bool Started
        {
            get { return _started; }
            private set { _started = value; }
        }

        public SyncModeType SyncMode
        {
            get { return _syncMode; }
            set { _syncMode = value; }
        }

        #region Construction

        public SyncObject(string name, SyncModeType syncMode)
        {
            Name = name;
            SyncMode = syncMode;
            // This handle is named, so any process that opens an event with the same name shares
            // its state. The exit event is unnamed and private to this object.
            _trigger = new EventWaitHandle(false, EventResetMode.ManualReset, Name);
            _exit = new EventWaitHandle(false, EventResetMode.ManualReset);

            Start();
        }

        #endregion Construction

        #region Events

        public delegate void TriggeredDelegate();

        public event TriggeredDelegate Triggered;

        #endregion Events

        #region Destruction

        ~SyncObject()
        {
            Dispose();
        }

        #endregion

        #region Methods

        public void Trigger()
        {
            if ((SyncMode & SyncModeType.Local) == SyncModeType.Local)
            {
                Triggered?.Invoke();
            }

            if ((SyncMode & SyncModeType.Global) == SyncModeType.Global)
            {
                // The flag is set before the event so this object's own waiter skips its handlers;
                // within this object, the Local branch is the only path that calls them.
                _isTriggered = true;
                _trigger.Set();
            }
        }

        public bool Start()
        {
            // Only pure Local mode skips the thread; None still starts one.
            if (SyncMode == SyncModeType.Local)
            {
                return false; // no need to start a thread
            }

            if (Started)
            {
                return true; // already started
            }

            try
            {
                var task = new Task(Sync);
                task.Start();
            }
            catch (Exception e)
            {
                Logging.Log(e, Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.Medium);
                return false;
            }

            Started = true;
            return true;
        }

        public void Stop()
        {
            if (Started)
            {
                _exit.Set();
            }
        }

        /// <summary>
        /// Dispose the Synchronization object used to start thread for Global synchronization
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        #endregion

        #region Private Methods

        private void WaitForSignal()
        {
            // WaitAny returns the lowest signalled index, so with _exit listed first, a pending
            // exit wins over a pending trigger.
            EventWaitHandle[] handles = { _exit, _trigger };

            while (true)
            {
                var result = WaitHandle.WaitAny(handles);
                if (result == 0)
                {
                    break; // exit
                }

                // else triggered
                try
                {
                    // Handlers run here only for signals raised by another object or process, and
                    // their exceptions are swallowed so the loop keeps waiting.
                    if (!_isTriggered)
                    {
                        Triggered?.Invoke();
                    }
                }
                catch { }
                _isTriggered = false;
                // The trigger is a manual-reset event, so it must be reset after handling or
                // WaitAny would keep returning immediately.
                _trigger.Reset();
            }

            Started = false;
        }

        private void Sync()
        {
            WaitForSignal();
        }

        #endregion
    }
}
