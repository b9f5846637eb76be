/*
 * Wraps one SerialPort set to 8 data bits, no parity and one stop bit, with DTR and RTS raised and
 * 500 ms read and write timeouts. The port name and baud rate are set only when connecting. After
 * that, writes, flushes and asynchronous reads all go through the same port object. Most methods
 * catch exceptions and report them as a return value plus a debug message, while AsyncRead lets
 * failures and cancellation reach the caller.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;


namespace GALLAREN.Communication
{
    public class Serial
    {
        private readonly SerialPort _serialPort;

        public string PortName => _serialPort.PortName;

        public int BaudRate => _serialPort.BaudRate;

        public int BytesToRead => _serialPort.BytesToRead;

        public Serial()
        {
            _serialPort = new SerialPort();
            _serialPort.Parity = Parity.None;
            _serialPort.DataBits = 8;
            _serialPort.StopBits = StopBits.One;
            _serialPort.DtrEnable = true;
            _serialPort.RtsEnable = true;
            _serialPort.ReadTimeout = 500;
            _serialPort.WriteTimeout = 500;
        }

        /// <summary>
        /// Returns 1 when the port opened, -1 when access is denied, for example when another
        /// process holds the port, and 0 for any other failure, including setting PortName while
        /// the port is already open.
        /// </summary>
        public int TryConnect(string port, int baud)
        {
            Debug.WriteLine("Serial connecting ...");
            try
            {
                _serialPort.PortName = port;
                _serialPort.BaudRate = baud;
                _serialPort.Open();

                if (_serialPort.IsOpen)
                {
                    return 1;
                }
            }
            catch (UnauthorizedAccessException e)
            {
                Debug.WriteLine($"Serial connection failed (Unauthorized): {e}");
                return -1;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Serial connection failed: {e}");
            }

            return 0;
        }

        public bool TryDisconnect()
        {
            Debug.WriteLine("Serial disconnecting ...");
            try
            {
                _serialPort.Close();
                // True when the port is closed after Close, as for the other Try methods.
                return !_serialPort.IsOpen;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Serial disconnect failed: {e}");
            }

            return false;
        }

        public void Flush()
        {
            try
            {
                // Clears both driver buffers; on a closed port this throws, and the error is only
                // logged.
                _serialPort.DiscardOutBuffer();
                _serialPort.DiscardInBuffer();
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Serial flush failed: {e}");
            }
        }

        public async Task<int> AsyncRead(byte[] dst, int dstIdx, int length, CancellationToken cancelToken)
        {
            // WaitAsync lets the await end on cancellation even if the stream read ignores the
            // token; the result is the number of bytes actually read, which can be fewer than
            // length.
            return await _serialPort.BaseStream.ReadAsync(dst, dstIdx, length, cancelToken).WaitAsync(cancelToken);
        }

        public bool TryWrite(byte[] data)
        {
            try
            {
                // Blocks for up to WriteTimeout (500 ms); a timeout is caught and returns false.
                _serialPort.Write(data, 0, data.Length);
                return true;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Serial write failed: {e}");
            }

            return false;
        }
    }
}
