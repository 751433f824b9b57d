/*
 * Tracks the program on air now and the one after it for a chosen reader and argument, refreshing
 * both on a background thread. Setting CurrentGeterArg clears the four result properties, raising
 * their events if any was set, and queues a fetch on the thread pool. The fetch stores its results
 * only if the reader and argument are still the ones it started with, then arms a one-shot timer
 * that repeats the fetch when the current program ends or at the next five-minute mark.
 * _syncObject guards all shared state, and change events go through SynchronizingObject when it is
 * set.
 */
using System;
using System.Threading;
using System.ComponentModel;

namespace DorteRa.Core.Radio
{
    public class CurrentRadioProgramWatcher : IDisposable
    {
        public ISynchronizeInvoke SynchronizingObject
        {
            get { return _synchronizingObject; }
            set { lock (_syncObject) _synchronizingObject = value; }
        }

        public RadioProgram CurrentRadioProgram
        {
            get;
            private set;
        }

        public RadioProgramGeterException CurrentException
        {
            get;
            private set;
        }

        public RadioProgram NextRadioProgram
        {
            get;
            private set;
        }

        public RadioProgramGeterException NextException
        {
            get;
            private set;
        }

        public IRadioProgramGeter RadioProgramGeter
        {
            get
            {
                return _radioProgramGeter;
            }
            set
            {
                lock (_syncObject)
                {
                    // Changing the reader resets the argument to null. That clears the results and
                    // starts no fetch until a new argument is set.
                    if (_radioProgramGeter == value) return;
                    _radioProgramGeter = value;
                    CurrentGeterArg = null;
                }
            }
        }

        public string CurrentGeterArg
        {
            get
            {
                return _currentGeterArg;
            }
            set
            {
                lock (_syncObject)
                {
                    // Compared with string ==, so setting an equal argument again neither clears
                    // nor refetches.
                    if (_currentGeterArg == value) return;
                    _currentGeterArg = value;
                    UpdateCurrentRadioProgram();
                }
            }
        }

        public event EventHandler CurrentRadioProgramChanged;

        public event EventHandler CurrentExceptionChanged;

        public event EventHandler NextRadioProgramChanged;

        public event EventHandler NextExceptionChanged;

        #region •Ï”

        ISynchronizeInvoke _synchronizingObject = null;
        IRadioProgramGeter _radioProgramGeter = null;
        string _currentGeterArg = null;
        /// <summary>
        /// One-shot timer for the next refresh. It is replaced on every applied fetch and disposed
        /// by Dispose.
        /// </summary>
        Timer _timer = null;
        /// <summary>
        /// Guards the reader, argument, timer and result properties. Monitor locks are reentrant,
        /// so the argument setter can call UpdateCurrentRadioProgram while holding this one.
        /// </summary>
        object _syncObject = new object();

        #endregion

        #region ƒƒ\ƒbƒh

        #region —LŒø•ªPublicƒƒ\ƒbƒh

        public CurrentRadioProgramWatcher()
        {
        }

        #endregion

        #region IDisposable ƒƒ“ƒo

        /// <summary>
        /// Stops the refresh timer and clears the argument, so a fetch still running arms no new
        /// timer; results and handlers are left as they are.
        /// </summary>
        public void Dispose()
        {
            lock (_syncObject)
            {
                _currentGeterArg = null;
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        #endregion

        #region private

        private void UpdateCurrentRadioProgram()
        {
            lock (_syncObject)
            {
                // These events are raised synchronously on the caller's thread while the lock is
                // held, not through SynchronizingObject.
                if (CurrentRadioProgram != null || CurrentException != null ||
                    NextRadioProgram != null || NextException != null)
                {
                    CurrentRadioProgram = null;
                    CurrentException = null;
                    NextRadioProgram = null;
                    NextException = null;

                    if (CurrentRadioProgramChanged != null)
                    {
                        CurrentRadioProgramChanged(this, new EventArgs());
                    }

                    if (CurrentExceptionChanged != null)
                    {
                        CurrentExceptionChanged(this, new EventArgs());
                    }

                    if (NextRadioProgramChanged != null)
                    {
                        NextRadioProgramChanged(this, new EventArgs());
                    }

                    if (NextExceptionChanged != null)
                    {
                        NextExceptionChanged(this, new EventArgs());
                    }
                }

                if (RadioProgramGeter != null && CurrentGeterArg != null)
                {
                    // The reader and argument are passed as values so the worker can later tell
                    // whether they were replaced while it ran.
                    ThreadPool.QueueUserWorkItem(UpdateCurrentRadioProgramThread, new object[]{
                        RadioProgramGeter, CurrentGeterArg });
                }

            }
        }
        private void UpdateCurrentRadioProgramThread(object param)
        {
            IRadioProgramGeter radioProgramGeter = (IRadioProgramGeter)((object[])param)[0];
            string currentGeterArg = (string)((object[])param)[1];

            RadioProgram currentRadioProgram = null;
            RadioProgramGeterException currentException = null;
            RadioProgram nextRadioProgram = null;
            RadioProgramGeterException nextException = null;

            try
            {
                // The next program is looked up at the current one's End. A failure there goes
                // into nextException and keeps the current result. A failure on the current lookup
                // skips the next lookup entirely.
                currentRadioProgram = radioProgramGeter.GetProgram(currentGeterArg, DateTime.Now);

                if (currentRadioProgram != null)
                {
                    try
                    {
                        nextRadioProgram = radioProgramGeter.GetProgram(currentGeterArg, currentRadioProgram.End);
                    }
                    catch (RadioProgramGeterException ex)
                    {
                        nextException = ex;
                    }
                }
            }
            catch (RadioProgramGeterException ex)
            {
                currentException = ex;
            }

            bool changed = false;
            lock (_syncObject)
            {
                // A fetch started for a reader or argument that has since changed, or one still
                // running when Dispose cleared the argument, is dropped and arms no timer.
                if (currentGeterArg == CurrentGeterArg && radioProgramGeter == RadioProgramGeter)
                {
                    // Results are compared by reference, so a fresh fetch that returns new objects
                    // counts as a change even when their contents match.
                    if (CurrentRadioProgram != currentRadioProgram ||
                        CurrentException != currentException ||
                        NextRadioProgram != nextRadioProgram ||
                        NextException != nextException)
                    {
                        CurrentRadioProgram = currentRadioProgram;
                        CurrentException = currentException;
                        NextRadioProgram = nextRadioProgram;
                        NextException = nextException;
                        changed = true;
                    }

                    DateTime now = DateTime.Now;
                    TimeSpan ts;
                    if (currentRadioProgram != null)
                    {
                        ts = currentRadioProgram.End - now;
                    }
                    else
                    {
                        DateTime dt = DateTime.Now;
                        dt = dt.AddMinutes(5);
                        // Adds five minutes, then rounds down to a five-minute boundary within the
                        // hour. At 10:07:30 this gives 10:12:30, millisecond 750000, and 750000 %
                        // 300000 = 150000, so the timer fires at 10:10:00, 2.5 minutes away.
                        int millisecond = dt.Minute * 1000 * 60 + dt.Second * 1000 + dt.Millisecond;
                        dt = dt.AddMilliseconds(-(millisecond % (1000 * 60 * 5)));
                        ts = dt - now;
                    }

                    if (_timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                    // The timer state carries the reader and argument just fetched, so
                    // TimerCallback passes the same stale check. A due time already past is
                    // clamped to zero, and a period of -1 makes the timer fire once.
                    _timer = new Timer(TimerCallback,
                        new object[] { RadioProgramGeter, currentGeterArg },
                        (int)(ts.TotalMilliseconds > 0 ? ts.TotalMilliseconds : 0), -1);
                }
            }

            // Handlers run after the lock is released, so one that waits on a thread setting the
            // argument does not deadlock.
            if (changed) CallChanged();
        }

        private void TimerCallback(object state)
        {
            // Runs the fetch directly on the timer thread instead of queuing it again.
            UpdateCurrentRadioProgramThread(state);
        }

        private void CallChanged()
        {
            // All four events are raised after any change, each in its own try so an exception
            // from one handler does not stop the rest. With SynchronizingObject set, they are
            // posted asynchronously to its thread.
            try
            {
                if (SynchronizingObject != null)
                {
                    SynchronizingObject.BeginInvoke(CurrentRadioProgramChanged, new object[] { this, new EventArgs() });
                }
                else
                {
                    CurrentRadioProgramChanged(this, new EventArgs());
                }
            }
            catch
            {
            }
            try
            {
                if (SynchronizingObject != null)
                {
                    SynchronizingObject.BeginInvoke(CurrentExceptionChanged, new object[] { this, new EventArgs() });
                }
                else
                {
                    CurrentExceptionChanged(this, new EventArgs());
                }
            }
            catch
            {
            }
            try
            {
                if (SynchronizingObject != null)
                {
                    SynchronizingObject.BeginInvoke(NextRadioProgramChanged, new object[] { this, new EventArgs() });
                }
                else
                {
                    NextRadioProgramChanged(this, new EventArgs());
                }
            }
            catch
            {
            }
            try
            {
                if (SynchronizingObject != null)
                {
                    SynchronizingObject.BeginInvoke(NextExceptionChanged, new object[] { this, new EventArgs() });
                }
                else
                {
                    NextExceptionChanged(this, new EventArgs());
                }
            }
            catch
            {
            }
        }

        #endregion

        #endregion
    }
}
