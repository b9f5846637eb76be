/*
 * Tracks one outgoing command until it ends in one of three outcomes: a timeout, an abort, or a
 * complete set of parsed responses. Each incoming frame goes through TryParseResponse, which runs
 * the parser and adds accepted results to a dataset. Once the dataset checker, or without one the
 * first accepted result, marks the dataset complete, it settles the shared TaskCompletionSource.
 * Every outcome goes through TrySetResult, so only the first to arrive wins and Completed fires
 * once. The caller starts the timer after sending; a message with no parser is aborted at that
 * point.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace GALLAREN.Communication
{
    public class MessageObj
    {
        /// <summary>
        /// Timeouts in milliseconds, used as the timer's Interval.
        /// </summary>
        public const int DEFAILT_TIMEOUT = 1500;
        public const int EXTENDED_TIMEOUT = 3000;

        public enum StatusCode
        {
            PENDING = 0,

            MESSAGE_ABORTED,

            RESPONSE_TIMEDOUT,

            RESPONSE_RECEIVED
        }

        /// <summary>
        /// Fires once (AutoReset is false) and is never stopped, so an Elapsed after a response
        /// finds the source already set and does nothing.
        /// </summary>
        private readonly System.Timers.Timer _timeoutTimer;

        private readonly TaskCompletionSource<StatusCode> _completedSource;

        public event Action<MessageObj>? Completed;

        public bool IsCompleted
        {
            get { return _completedSource.Task.IsCompleted; }
        }

        public StatusCode Status
        {
            // Task.Result does not block here because it is read only after the task has
            // completed.
            get { return IsCompleted ? _completedSource.Task.Result : StatusCode.PENDING; }
        }

        public byte[] Command;
        public byte[]? Response;

        private List<object> _dataset;
        public Func<List<object>, bool>? DatasetChecker;
        public Func<byte[], object?>? ResponseParser;
        /// <summary>
        /// Gives the single parsed object when exactly one result was collected, otherwise the live
        /// list itself, and null until the dataset is complete.
        /// </summary>
        public object? ResponseData
        {
            get
            {
                if (IsDataSetCompleted())
                {
                    if (_dataset.Count == 1)
                    {
                        return _dataset[0];
                    }
                    else
                    {
                        return _dataset;
                    }
                }
                return null;
            }
        }

        public MessageObj(
            byte[] command, Func<byte[], object?>? responseParser = null,
            Func<List<object>, bool>? datasetChecker = null,
            Action<MessageObj>? onCompleted = null,
            double timeout = DEFAILT_TIMEOUT)
        {
            Command = command ?? Array.Empty<byte>();

            ResponseParser = responseParser;
            DatasetChecker = datasetChecker;
            _dataset = new List<object>();

            _timeoutTimer = new System.Timers.Timer();
            _timeoutTimer.Interval = timeout;
            _timeoutTimer.AutoReset = false;
            _timeoutTimer.Elapsed += OnTimeoutTimer_Elapsed;

            _completedSource = new TaskCompletionSource<StatusCode>();

            if (onCompleted != null)
            {
                Completed += onCompleted;
            }
        }

        /// <summary>
        /// Raises Completed synchronously on the timer's thread, unlike the response path, which
        /// raises it through Task.Run.
        /// </summary>
        public void OnTimeoutTimer_Elapsed(object? sender, EventArgs e)
        {
            if (_completedSource.TrySetResult(StatusCode.RESPONSE_TIMEDOUT))
            {
                Completed?.Invoke(this);
            }
        }

        /// <summary>
        /// With no parser no frame can ever be accepted, so the message is finished at once as
        /// aborted instead of waiting out the timeout.
        /// </summary>
        public void StartSendMessageTimeout()
        {
            if (ResponseParser == null)
            {
                Abort();
            }
            else
            {
                _timeoutTimer.Start();
            }
        }

        public void StartStartResponseTimeout()
        {
            if (ResponseParser == null)
            {
                Abort();
            }
            else
            {
                _timeoutTimer.Start();
            }
        }

        public void Abort()
        {
            if (_completedSource.TrySetResult(StatusCode.MESSAGE_ABORTED))
            {
                Completed?.Invoke(this);
            }
        }

        private bool IsDataSetCompleted()
        {
            if (DatasetChecker == null)
            {
                // Default rule: one accepted result completes the set.
                return _dataset.Count > 0;
            }
            else
            {
                return DatasetChecker(this._dataset);
            }
        }

        public bool TryParseResponse(byte[] response)
        {
            // Rejects frames after any outcome, so a late reply cannot turn a timed-out or aborted
            // message into a received one.
            if (Status != StatusCode.PENDING)
            {
                return false;
            }

            if (ResponseParser == null)
            {
                return false;
            }

            // A null from the parser rejects the frame and leaves the dataset and Response
            // untouched.
            object? res = ResponseParser(response);
            if (res == null)
            {
                return false;
            }
            else
            {
                _dataset.Add(res);
                // Response keeps only the latest accepted frame, even when several frames make up
                // the dataset.
                Response = response;

                if (IsDataSetCompleted())
                {
                    AsyncHandleResponse();
                }

                // True means the frame was accepted, not that the message is done; with a checker
                // that needs three results, the first two calls return true while Status stays
                // PENDING.
                return true;
            }
        }

        public void AsyncHandleResponse()
        {
            // ResponseData is non-null only when the dataset is complete, so an early call does
            // nothing.
            if (ResponseData != null)
            {
                if (_completedSource.TrySetResult(StatusCode.RESPONSE_RECEIVED))
                {
                    // Completed handlers run on the thread pool rather than inside the caller of
                    // TryParseResponse.
                    Task.Run(() =>
                    {
                        Completed?.Invoke(this);
                    });
                }
            }
        }

        /// <summary>
        /// Cancellation only ends this wait with an OperationCanceledException; the message itself
        /// stays pending.
        /// </summary>
        public async Task AsyncWaitCompleted(CancellationToken cancelToken)
        {
            await _completedSource.Task.WaitAsync(cancelToken);
        }
    }
}
