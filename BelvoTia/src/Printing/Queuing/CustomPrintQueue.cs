using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using log4net;
using BelvoTia.Common.Data;
using BelvoTia.Messages;

namespace BelvoTia.Printing.Queuing
{
    /// <summary>
    /// Keeps a batch together: jobs of the active batch go straight to _currentJob, and jobs of
    /// other batches wait in _buffer until the active batch finishes.
    /// </summary>
    public class CustomPrintQueue : IDisposable, ICustomPrintQueue
    {
        private static readonly TimeSpan Timeout = new TimeSpan(0, 0, 10);
        private readonly List<IPrintJob> _buffer;
        private readonly BlockingCollection<IPrintJob> _currentJob;
        private bool _disposed;
        private Guid? _lastJobId;

        internal CustomPrintQueue(ILog log)
        {
            log.Info("Initializing CustomPrintQueue.");
            _buffer = new List<IPrintJob>();
            _currentJob = new BlockingCollection<IPrintJob>();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Add(IPrintMessage printMessage, SellaroPrinter printer)
        {
            lock (_buffer)
            {
                var currentJobId = CurrentJobId();
                // A message joins the active queue if it belongs to the current batch, or if
                // nothing is active and nothing is buffered; any other message is buffered.
                switch (currentJobId == printMessage.BatchId || (currentJobId == null && !_buffer.Any()))
                {
                    case true when printMessage is PrintMessage singlePrintMessage:
                        _currentJob.Add(new PrintJob(singlePrintMessage, printer));
                        break;

                    case true when printMessage is MultiPagePrintMessage multiPrintMessage:
                        _currentJob.Add(new MultiPagePrintJob(multiPrintMessage, printer));
                        break;

                    default:
                        if (printMessage is PrintMessage messagePart) _buffer.Add(new PrintJob(messagePart, printer));
                        else if (printMessage is MultiPagePrintMessage multiMessage)
                            _buffer.Add(new MultiPagePrintJob(multiMessage, printer));
                        break;
                }
                // Wakes the consumer waiting in TakeQueued.
                Monitor.PulseAll(_buffer);
            }
        }

        /// <summary>
        /// Intended for a single consumer thread. Each job is taken, and its batch made current,
        /// under the lock.
        /// </summary>
        internal IPrintJob Take()
        {
            IPrintJob workItem;
            bool idle;
            // Add changes the buffer under the lock, so it is read under the lock too.
            lock (_buffer) idle = CurrentJobId() == null && !_buffer.Any();
            //no active batch and nothing buffered, so just wait for the next job
            if (idle)
            {
                workItem = TakeQueued(System.Threading.Timeout.Infinite);
            }
            else
            {
                //make sure buffer doesn't change while extracting a batch from the queue
                lock (_buffer)
                {
                    if (CurrentJobId() == null && _buffer.Any()) ExtractJobFromBuffer();
                }

                //if we timeout waiting for new messages check the buffer again to see if we missed someone
                if ((workItem = TakeQueued((int)Timeout.TotalMilliseconds)) == null)
                {
                    lock (_buffer)
                    {
                        _lastJobId = null;
                        if (CurrentJobId() == null && _buffer.Any()) ExtractJobFromBuffer();
                    }

                    //once everything is in current, take will block
                    workItem = TakeQueued(System.Threading.Timeout.Infinite);
                }
            }

            return workItem;
        }

        /// <summary>
        /// Takes the head of _currentJob, waiting up to timeoutMs (-1 for ever) for one, or null
        /// when none came. The lock is held from the take to the batch being made current, so Add
        /// never sees the job gone while its batch is not yet current; the wait lets Add in.
        /// </summary>
        private IPrintJob TakeQueued(int timeoutMs)
        {
            var waited = Stopwatch.StartNew();
            lock (_buffer)
            {
                IPrintJob workItem;
                while (!_currentJob.TryTake(out workItem))
                {
                    var left = timeoutMs < 0 ? timeoutMs : Math.Max(0, timeoutMs - (int)waited.ElapsedMilliseconds);
                    if (!Monitor.Wait(_buffer, left) && _currentJob.Count == 0) return null;
                }

                // The batch stays current until a job flagged LastInBatch is taken.
                _lastJobId = workItem.LastInBatch ? null : workItem.BatchId;
                return workItem;
            }
        }

        /// <summary>
        /// The active batch is the batch of the head of _currentJob if there is one, otherwise the
        /// batch of the last job taken.
        /// </summary>
        private Guid? CurrentJobId()
        {
            lock (_buffer)
            {
                Guid? id = _lastJobId;
                if (_currentJob.Any()) id = _currentJob.First().BatchId;
                return id;
            }
        }

        private void Dispose(bool disposing)
        {
            if (_disposed) return;
            _disposed = true;
            if (disposing) _currentJob.Dispose();
        }

        /// <summary>
        /// Moves every buffered job of the oldest buffered batch, in their original order, into the
        /// active queue.
        /// </summary>
        private void ExtractJobFromBuffer()
        {
            var currentJobId = _buffer.First().BatchId;
            foreach (var job in _buffer.Where(x => x.BatchId == currentJobId)) _currentJob.Add(job);
            _buffer.RemoveAll(x => x.BatchId == currentJobId);
        }
    }
}
