using GALLAREN.Utils;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GALLAREN.Communication
{
	/// <summary>
	/// Runs one state-machine task per connection. Commands from _messageQ are written one at a
	/// time, and each reply line goes first to the pending message, otherwise to _dataQ.
	/// </summary>
	public class CommunicationManager
	{
		enum SerialCommsState
		{
			INIT,
			AUTO_BAUDING,
			CONNECTING,
			SEND_CONNECTION_CHECK,
			RECV_CONNECTION_CHECK,
			CONNECTION_FAILED,
			CONNECTION_READY,
			RECEIVING,
			SENDING
		}

		const int MAX_SERIAL_BUFF = 10000;
		/// <summary>
		/// When a queue holds this many items, new messages are aborted and new reply lines are
		/// dropped.
		/// </summary>
		const int MAX_CMD_Q = 10;
		const int MAX_RSP_Q = 10;

		public event Action<bool> ConnectionChanged;

		public bool IsConnected
		{
			get => _isConnected;
			private set 
			{
				_isConnected = value;
				ConnectionChanged?.Invoke(value);
			}
		}

		public string ActualPortName => _serial.PortName;

		public int ActualBaudRate => _serial.BaudRate;

		public int[] BAUDRATES =
		{
			4800,
			9600,
			19200,
			38400,
			57600,
			115200,
		};

		public CommunicationManager()
		{
			_serial = new Serial();
			_serialBuffer = new byte[MAX_SERIAL_BUFF];
			_serialBufferLen = 0;
			_messageQ = new ConcurrentQueue<MessageObj>();
			_dataQ = new ConcurrentQueue<byte[]>();
			_serialCommsTaskHandler = new TaskHandler("Serial Comms", SerialCommsTask);
		}

		void ResetSerialData()
		{
			_serialBufferLen = 0;
			while (_messageQ.TryDequeue(out MessageObj _)) ;
			while (_dataQ.TryDequeue(out byte[] _)) ;
		}

		public void Disconnect()
		{
			_serialCommsTaskHandler.AsyncStop();
		}

		public void Connect(string port, int baud)
		{
			_serialCommsTaskHandler.AsyncStart(port, baud, false);
		}

		public void AutoConnect(string port)
		{
			_serialCommsTaskHandler.Start(port, 0, true);
		}

		public bool TryEnqueueMessage(MessageObj message)
		{
			// The send timeout starts at enqueue; both rejecting paths abort the message.
			if(!_isConnected) 
			{
				message.Abort();
				return false;
			}

			if (_messageQ.Count < MAX_CMD_Q)
			{
				message.StartSendMessageTimeout();
				_messageQ.Enqueue(message);
				return true;
			}

			Debug.WriteLine("Serial message queue OVERFLOW !!!");
			message.Abort();
			return false;
		}

		public byte[] TryDequeueData()
		{
			if (!_isConnected) return null;
			_dataQ.TryDequeue(out byte[] d);
			return d;
		}

		bool TryEnqueueData(byte[] data)
		{
			if (_dataQ.Count < MAX_RSP_Q)
			{
				_dataQ.Enqueue(data);
				return true;
			}

			Debug.WriteLine("Serial data queue OVERFLOW !!!");
			return false;
		}

		async Task SerialCommsTask(CancellationToken cancelToken, params object[] args)
		{
			// Expects port, baud and the auto-baud flag in that order. This throw is outside the
			// try, so the finally does not run.
			if (args.Length < 3
					|| args[0] is not string port
					|| args[1] is not int baud
					|| args[2] is not bool fAutoBaud)
			{
				throw new Exception("Invalid args.");
			}

			Debug.WriteLine($"Serial comms task begin ...");

			var state = SerialCommsState.INIT;
			try
			{
				var stopwatch = new Stopwatch();
				int failCount = 0;
				int autoBaudIdx = 0;

				while (true)
				{
					// Cancellation lands in the catch below, and the finally then closes the port.
					cancelToken.ThrowIfCancellationRequested();
					switch (state)
					{
						case SerialCommsState.INIT:
							
							if(fAutoBaud)
							{
								MessageLog.Write(MessageLog.Level.INFO, $"Auto connecting ...");
								state = SerialCommsState.AUTO_BAUDING;
							}
							else
							{
								MessageLog.Write(MessageLog.Level.INFO, $"Connecting ...");
								state = SerialCommsState.CONNECTING;
							}
							break;

						case SerialCommsState.AUTO_BAUDING: // Go here if failed to connect due to incorrect baud.

							// Each pass consumes the next rate; the bound is checked in
							// CONNECTION_FAILED before coming back here.
							baud = BAUDRATES[autoBaudIdx++];
							MessageLog.Write(MessageLog.Level.INFO, $"Attempting baud {baud} ...");
							state = SerialCommsState.CONNECTING;
							break;

						case SerialCommsState.CONNECTING:

							_serial.TryDisconnect();

							await Task.Delay(100, cancelToken);

							// -1 aborts at once; 0 repeats CONNECTING until three failures; any
							// other value means the port opened.
							int conn_result = _serial.TryConnect(port, baud);

							if(conn_result == -1)
							{
								MessageLog.Write(MessageLog.Level.WARNING, $"Port access denied.");
								throw new Exception($"{port} {baud} establishing connection unauthorised.");
							}

							if (conn_result == 0)
							{
								if (++failCount >= 3)
								{
									Debug.WriteLine($"{port} {baud} establishing connection failed.");
									state = SerialCommsState.CONNECTION_FAILED;
								}
							}
							else
							{
								Debug.WriteLine($"{port} {baud} establishing connection success.");
								// Listen-only skips the heartbeat, so opening the port is taken as
								// a working link.
								if(ProgramSettings.ListenOnlyEnabled)
								{
									state = SerialCommsState.CONNECTION_READY;
								}
								else
									state = SerialCommsState.SEND_CONNECTION_CHECK;
							}
							break;

						case SerialCommsState.SEND_CONNECTION_CHECK:

							await Task.Delay(1000, cancelToken);

							// Drops stale bytes so only a reply to this heartbeat can match.
							ResetSerialData();
							_serial.Flush();
							_serial.TryWrite(Protocol.HBCommand);
							stopwatch.Restart();
							state = SerialCommsState.RECV_CONNECTION_CHECK;
							break;

						case SerialCommsState.RECV_CONNECTION_CHECK:

							// The reply must arrive within 1 s of the heartbeat write.
							if (stopwatch.ElapsedMilliseconds >= (1 * 1000))
							{
								Debug.WriteLine($"{port} {baud} connection validation timed out.");
								state = SerialCommsState.CONNECTION_FAILED;
								break;
							}

							if (_serial.BytesToRead == 0) break;

							_serialBufferLen += await _serial.AsyncRead(_serialBuffer, _serialBufferLen, MAX_SERIAL_BUFF - _serialBufferLen, cancelToken);

							Debug.WriteLine(Encoding.ASCII.GetString(_serialBuffer[.._serialBufferLen]) + "");

							if (Protocol.FindHBMatch(_serialBuffer, _serialBufferLen, out int idx))
							{
								Debug.WriteLine($"{port} {baud} connection validation success.");
								state = SerialCommsState.CONNECTION_READY;
							}
							else
							{
								// The first idx bytes are discarded; with 20 bytes and idx 15, the
								// last 5 move to the front.
								Array.Copy(_serialBuffer, idx, _serialBuffer, 0, _serialBufferLen - idx);
								_serialBufferLen -= idx;
							}
							break;

						case SerialCommsState.CONNECTION_FAILED:

							if(fAutoBaud)
							{
								// Each rate gets up to three open attempts; after the sixth rate
								// autoBaudIdx is 6 and the search ends.
								if (autoBaudIdx >= BAUDRATES.Length)
								{
									MessageLog.Write(MessageLog.Level.WARNING, $"Auto connection failed.");
									throw new Exception("Auto bauding failed.");
								}
								else
								{
									failCount = 0;
									state = SerialCommsState.AUTO_BAUDING;
									await Task.Delay(1000, cancelToken); // Introduce a small delay before re-attempting connection
								}
							}
							else
							{
								MessageLog.Write(MessageLog.Level.WARNING, $"Connection failed.");
								throw new Exception("Establishing serial connection failed.");
							}
							break;

						case SerialCommsState.CONNECTION_READY:

							stopwatch.Stop();
							// Discards the heartbeat reply and anything queued earlier.
							// IsConnected is set only afterwards, so TryEnqueueMessage rejects
							// messages until then.
							ResetSerialData();
							_serial.Flush();
							MessageLog.Write(MessageLog.Level.SUCCESS, $"Connected.");
							IsConnected = true;
							state = SerialCommsState.RECEIVING;
							break;

						case SerialCommsState.RECEIVING:

							if (_serial.BytesToRead == 0)
							{
								// A short wait hands the thread back between polls; a bare loop
								// holds a pool thread and a core, and under Mono the app's other
								// tasks may then not start.
								await Task.Delay(1, cancelToken);
								state = SerialCommsState.SENDING;
								break;
							}

							int head = 0;
							// Bytes before the old length were already scanned and hold no
							// delimiter, so scanning resumes there.
							int tail = _serialBufferLen;

							_serialBufferLen += await _serial.AsyncRead(_serialBuffer, _serialBufferLen, MAX_SERIAL_BUFF - _serialBufferLen, cancelToken);

							while (tail < _serialBufferLen) 
							{
								if (_serialBuffer[tail] == '\r' || _serialBuffer[tail] == '\n') // If we find EOM then packetise and handle it
								{
									if (tail > head)
									{
										Debug.WriteLine("Serial RECV: " + Encoding.ASCII.GetString(_serialBuffer[head..tail]));

										if (_pendingMessage?.TryParseResponse(_serialBuffer[head..tail]) != true)
										{
											// Packet was not handled by pending message or there is no pending message so just forward it to external handling via data queue
											TryEnqueueData(_serialBuffer[head..tail]);
										}
									} 

									head = tail + 1; // head moves to the index after tail - effectively consuming the EOM delimiting char
								}
								++tail; // Keep tail moving        
							}

							// With 30 bytes and the last delimiter at 24, head is 25, so 5 bytes
							// move to the front and the length becomes 5.
							if (tail > head) // We ended up with an incomplete packet so move what we have of it to start of buffer. 
							{
								Array.Copy(_serialBuffer, head, _serialBuffer, 0, tail - head);
							}

							_serialBufferLen = tail - head; // Update length of incomplete packet
							// A full buffer without a delimiter can take no more bytes, so it is
							// dropped and reading goes on.
							if (_serialBufferLen == MAX_SERIAL_BUFF) _serialBufferLen = 0;

							state = SerialCommsState.SENDING;
							break;

						case SerialCommsState.SENDING:

							// Only one command is in flight; the next is written once the pending
							// one settles.
							if(_pendingMessage is not null && !_pendingMessage.IsCompleted) // If the pending message is not settled wait for it to be
							{
								state = SerialCommsState.RECEIVING;
								break;
							}

							_pendingMessage = null; // Clear the reference

							MessageObj message;
							// Messages settled while queued are skipped; a failed write aborts
							// that message and moves to the next.
							while (_messageQ.TryDequeue(out message) && message != null)
							{
								if (message.IsCompleted) // Send only commands that are not settled please
									continue;

								Debug.WriteLine("Serial SEND: " + Encoding.ASCII.GetString(message.Command));
								message.StartStartResponseTimeout(); // Start the message response timer here to exclude dequeue wait time
								if(_serial.TryWrite(message.Command))
								{
									break;
								}

								Debug.WriteLine("Serial SEND: failed.");
								message.Abort();
							}

							_pendingMessage = message; // Could be null if loop ended with nothing dequeued

							state = SerialCommsState.RECEIVING;
							break;

						default:
							throw new Exception("Invalid serial comms state reached.");
					}
				}
			}
			catch (Exception e)
			{
				Debug.WriteLine($"Serial comms task exception: {e}.");
			}
			finally 
			{
				// Relies on enum order: only CONNECTION_READY, RECEIVING and SENDING pass this
				// test, so new states must keep that order.
				// Listen-only sends nothing, so it sends no shutdown commands either.
				if(state >= SerialCommsState.CONNECTION_READY && !ProgramSettings.ListenOnlyEnabled) // Only send shutdown commands if connection was established
				{
					_serial.TryWrite(Protocol.RS232Echogram_Command(false));
					if(ProgramSettings.AutoSaveEnabled)
						_serial.TryWrite(Protocol.SaveSettings_Command());
				}

				_serial.TryDisconnect();
				MessageLog.Write(MessageLog.Level.INFO, $"Disconnected.");
				IsConnected = false;
			}
			Debug.WriteLine("Serial comms task exit.");
		}

		readonly Serial _serial;
		readonly byte[] _serialBuffer;
		int _serialBufferLen;
		readonly ConcurrentQueue<byte[]> _dataQ;
		readonly ConcurrentQueue<MessageObj> _messageQ;
		MessageObj _pendingMessage;
		readonly TaskHandler _serialCommsTaskHandler;
		bool _isConnected;
	}
}
