using System;
using System.Linq;
using System.Threading;
using GALLAREN.Communication;
using static GALLAREN.Communication.Protocol;

namespace GALLAREN.Utils
{
    /// <summary>
    /// Bounded producer–consumer queue of echo lines. _freeEchos counts empty slots and _readyEchos
    /// counts filled ones, and together they always total MAX_BUFF_ECHOS.
    /// </summary>
    public class EchosQueue : IDisposable
    {
        /// <summary>
        /// This limits NumSamples per line, and ResetBlockOfEchos throws above it.
        /// </summary>
        public const int MAX_ECHO_BYTES = 4096; // 0.333 sec of echos @ 200KHz, 12.08 sec of echos @ 8.3KHz

        /// <summary>
        /// Upper bound on lines returned by one read. The caller's headers and echos arrays must
        /// hold this many.
        /// </summary>
        public const int MAX_BULK_ECHOS = 15;
        public const int MAX_BUFF_ECHOS = 20; // max buffer time @ 200KHz = 0.33sec

        public int DataBytes { get { return this._echoBytes; } }


        private readonly object _lockObj = new object();
        private int _echoBytes = 0;
        private SemaphoreSlim _freeEchos = new SemaphoreSlim(MAX_BUFF_ECHOS, MAX_BUFF_ECHOS);
        private SemaphoreSlim _readyEchos = new SemaphoreSlim(0, MAX_BUFF_ECHOS);
        private int _writeCount = 0;
        private int _readCount = 0;

        // local serice
        private readonly EchogramHeader[] _blockOfHeaders = new EchogramHeader[MAX_BUFF_ECHOS];
        private byte[] _blockOfEchos = new byte[MAX_ECHO_BYTES * MAX_BUFF_ECHOS];

        public EchosQueue()
        {

        }

        // finaliser
        ~EchosQueue()
        {
            Dispose(false);
        }


        private void ResetBlockOfEchos(int echoBytes)
        {
            if (echoBytes > MAX_ECHO_BYTES)
            {
                throw new ArgumentException(string.Concat("Line bytes = ", echoBytes.ToString()));
            }

            this._echoBytes = echoBytes;
            // Changing the line length discards all buffered lines and rewinds both indices. The
            // discarded lines are no longer ready, so their slots go back to the free count.
            while (this._readyEchos.Wait(0)) this._freeEchos.Release();
            this._blockOfEchos = new byte[echoBytes * MAX_BUFF_ECHOS];
            this._writeCount = 0;
            this._readCount = 0;
        }

        public void Reset()
        {
            this._echoBytes = 0;

            // The semaphores are replaced, not disposed.
            this._freeEchos = new SemaphoreSlim(MAX_BUFF_ECHOS, MAX_BUFF_ECHOS);
            this._readyEchos = new SemaphoreSlim(0, MAX_BUFF_ECHOS);
            this._writeCount = 0;
            this._readCount = 0;
        }



        public int AvailableEchos()
        {
            return this._readyEchos.CurrentCount;
        }


        public bool WriteEchosAsync(EchogramHeader header, byte[] echo, int timeout_ms)
        {
            // wait for free buffer space
            if (!this._freeEchos.Wait(timeout_ms))
            {
                System.Diagnostics.Debug.WriteLine("Echogram data buffer TIMEOUT!!!");
                return false;
            }

            // write echo data
            try {
                lock (_lockObj)
                {
                    // A change in sample count resizes the storage so each slot is exactly
                    // NumSamples bytes wide.
                    if (this._echoBytes != header.NumSamples)
                    {
                        this.ResetBlockOfEchos(header.NumSamples);
                    }

                    this._blockOfHeaders[this._writeCount] = header;
                    Array.Copy(echo, 0, this._blockOfEchos, this._echoBytes * this._writeCount, this._echoBytes);
                }
                // Advanced outside the lock. Only the single writer touches _writeCount.
                this._writeCount = (this._writeCount + 1) % MAX_BUFF_ECHOS;
                // Publishes the line to the reader only after it is fully copied.
                this._readyEchos.Release();

                return true;
            } 
            catch(Exception e)
            {
                System.Diagnostics.Debug.WriteLine(e.ToString());
                // The line was not written, so the slot taken for it is free again.
                this._freeEchos.Release();
            }
            return false;
        }

        public bool ReadEchosAsync(ref EchogramHeader[] headers, ref byte[] echos, out int nEchos, out int echoLen, int timeout_ms)
        {
            nEchos = 0;
            echoLen = 0;

            // Waiting on the handle does not take a count. The counts are taken one by one inside
            // the loop.
            if (this._readyEchos.AvailableWaitHandle.WaitOne(timeout_ms))
            {
                int bulkSize;
                try
                {
                    // read available echo data up to bulk size
                    lock (_lockObj)
                    {
                        // Takes a snapshot of the ready count under the lock, where a new width
                        // may discard lines, so lines added during the copy are left for the next
                        // read.
                        bulkSize = Math.Min(MAX_BULK_ECHOS, this._readyEchos.CurrentCount);
                        for (int x = 0; x < bulkSize; x++)
                        {
                            this._readyEchos.Wait();
                            headers[x] = this._blockOfHeaders[this._readCount];
                            // Lines are packed contiguously in echos. Line x starts at echoLen ×
                            // x.
                            Buffer.BlockCopy(this._blockOfEchos, this._echoBytes * this._readCount, echos, this._echoBytes * x, this._echoBytes);
                            this._readCount = (this._readCount + 1) % MAX_BUFF_ECHOS;
                            // Each line read returns one slot to the producer.
                            this._freeEchos.Release();
                        }
                    }
                    echoLen = this._echoBytes;
                    nEchos = bulkSize;

                    return true;
                } 
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e.ToString());
                }
            }
            return false;
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Guards against double disposal when both Dispose and the finaliser run.
            if (!this._disposed)
            {
                if (disposing)
                {
                    // clean managed resources
                    this._freeEchos?.Dispose();
                    this._readyEchos?.Dispose();
                }
                this._disposed = true;
            }
        }

        private bool _disposed = false;
    }
}
