/*
 * Wraps one TCP socket to a fixed endpoint and turns the socket's Begin/End calls into blocking
 * calls that wait up to a timeout. Each public method starts an asynchronous operation and then
 * waits on either that operation's own completion event or the shared cancellation event. The
 * callbacks, running on other threads, set one of these two events under a common lock. Receive
 * collects one length-prefixed, code page 1251 message into CommState. Call Connect before Send or
 * Receive, and Disconnect or Close at the end.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace NewControl.Utils
{
  /// <summary>
  /// Only one operation should be in flight at a time, because every failing callback signals the
  /// same cancellation event.
  /// </summary>
  public class AsynchronousConnection
  {
    private Socket _socket;
    private readonly IPEndPoint _pspEndpoint;
    /// <summary>
    /// Holds the state of the latest Receive; each Receive replaces it, so read the message before
    /// calling Receive again.
    /// </summary>
    public CommunicationState CommState { get; set; }
    public bool IsOpen { get; private set; }
    /// <summary>
    /// These are manual-reset events, so each stays set until a waiting method resets it; otherwise
    /// the next wait would return at once.
    /// </summary>
    private readonly ManualResetEvent _sendEvent = new ManualResetEvent(false),
      _receiveEvent = new ManualResetEvent(false),
      _connectionEvent = new ManualResetEvent(false),
      _disconnectionEvent = new ManualResetEvent(false),
      _cancellationEvent = new ManualResetEvent(false);
    /// <summary>
    /// Keeps the setting of an event and the update of IsOpen together across callback threads.
    /// </summary>
    private readonly object _lock = new object();

    /// <summary>
    /// Only creates the socket; nothing is sent over the network until Connect is called.
    /// </summary>
    public AsynchronousConnection(IPEndPoint pspEndpoint)
    {
      _socket = new Socket(pspEndpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
      _pspEndpoint = pspEndpoint;
    }

    /// <summary>
    /// Returns true only if ConnectCallback signals success within the timeout, given in
    /// milliseconds.
    /// </summary>
    public bool Connect(int timeout)
    {
      _socket.BeginConnect(_pspEndpoint, ConnectCallback, _socket);
      // WaitAny returns the index of the signalled handle, 0 for success or 1 for failure, or
      // WaitTimeout if neither is set in time.
      switch (WaitHandle.WaitAny(new[] {_connectionEvent, _cancellationEvent}, timeout))
      {
        case 0:
          _connectionEvent.Reset();
          return true;
        case WaitHandle.WaitTimeout:
        case 1:
          _cancellationEvent.Reset();
          return false;
        default:
          return true;
      }
    }

    /// <summary>
    /// Runs on a callback thread and reports the result of BeginConnect through the two events.
    /// </summary>
    private void ConnectCallback(IAsyncResult asyncResult)
    {
      try
      {
        var socket = (Socket) asyncResult.AsyncState;
        socket.EndConnect(asyncResult);
        lock (_lock)
        {
          _connectionEvent.Set();
          IsOpen = true;
        }
      }
      catch(Exception err)
      {
        // The message box blocks this thread until it is dismissed, and the cancellation event is
        // set only afterwards.
        MessageBox.Show(string.Format("Не удалось установить coединение с BravaTro по адресу {0}:{1}, ошибка: {2}", 
          _pspEndpoint.Address, _pspEndpoint.Port, err.Message),
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        lock(_lock)
        {
          _cancellationEvent.Set();
          IsOpen = false;
        }
      }
    }

    /// <summary>
    /// Shuts down both directions before the asynchronous disconnect; passing true to
    /// BeginDisconnect allows the socket to be reused.
    /// </summary>
    public bool Disconnect(int timeout)
    {
      _socket.Shutdown(SocketShutdown.Both);
      _socket.BeginDisconnect(true, DisconnectCallback, _socket);
      switch (WaitHandle.WaitAny(new[] {_disconnectionEvent, _cancellationEvent}, timeout))
      {
        case 0:
          _disconnectionEvent.Reset();
          return true;
        case WaitHandle.WaitTimeout:
        case 1:
          _cancellationEvent.Reset();
          return false;
        default:
          return true;
      }
    }

    private void DisconnectCallback(IAsyncResult asyncResult)
    {
      try
      {
        var socket = (Socket) asyncResult.AsyncState;
        socket.EndDisconnect(asyncResult);
        lock (_lock)
        {
          _disconnectionEvent.Set();
          IsOpen = false;
        }
      }
      catch (Exception err)
      {
        MessageBox.Show(string.Format("Не удалось закрыть coединение с BravaTro по адресу {0}:{1}, ошибка: {2}",
          _pspEndpoint.Address, _pspEndpoint.Port, err.Message),
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        lock(_lock)
        {
          _cancellationEvent.Set();
          // The disconnect failed, so the connection is still treated as open.
          IsOpen = true;
        }
      }
    }

    /// <summary>
    /// Sends the string as code page 1251 bytes in one blocking call and does not use the timeout.
    /// </summary>
    public void SynchronousSend(string request, int timeout)
    {
      var buffer = Encoding.GetEncoding(1251).GetBytes(request);
      _socket.Send(buffer, buffer.Length, SocketFlags.None);
    }

    /// <summary>
    /// Returns true once SendCallback reports a completed send.
    /// </summary>
    public bool Send(byte[] request, int timeout)
    {
      // Затирать буфер нельзя, так как есть вероятность затереть новое (ещё не отправленное) сообщение
      _socket.BeginSend(request, 0, request.Length, SocketFlags.None, SendCallback, _socket);
      switch (WaitHandle.WaitAny(new[] {_sendEvent, _cancellationEvent}, timeout))
      {
        case 0:
          _sendEvent.Reset();
          return true;
        case WaitHandle.WaitTimeout:
        case 1:
          _cancellationEvent.Reset();
          return false;
        default:
          return true;
      }
    }

    private void SendCallback(IAsyncResult asyncResult)
    {
      try
      {
        SocketError errorCode;
        var socket = (Socket) asyncResult.AsyncState;
        var resultSize = socket.EndSend(asyncResult, out errorCode);
        // A send of zero bytes counts as a failure, just like a socket error.
        if(resultSize == 0 || errorCode != SocketError.Success)
        {
          MessageBox.Show(string.Format("Не удалось отправить сообщение на BravaTro по адресу {0}:{1}, ошибка: {2}", 
            _pspEndpoint.Address, _pspEndpoint.Port, errorCode),
            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          lock(_lock)
          {
            _cancellationEvent.Set();
          }
          return;
        }
        lock(_lock)
        {
          _sendEvent.Set();
        }
      }
      catch (Exception err)
      {
        MessageBox.Show(string.Format("Не удалось отправить сообщение на BravaTro по адресу {0}:{1}, ошибка: {2}",
          _pspEndpoint.Address, _pspEndpoint.Port, err.Message),
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        lock(_lock)
        {
          _cancellationEvent.Set();
        }
      }
    }

    /// <summary>
    /// Starts a new message with a fresh 4096-byte buffer and a total of zero, then waits until
    /// ReceiveCallback has assembled the whole message.
    /// </summary>
    public bool Receive(int timeout)
    {
      CommState = new CommunicationState(4096) {WorkSocket = _socket, ReceivedTotalSize = 0};
      _socket.BeginReceive(CommState.TemporaryBuffer, 0, CommState.TemporaryBufferSize, SocketFlags.None, ReceiveCallback, CommState);
      switch (WaitHandle.WaitAny(new[] {_receiveEvent, _cancellationEvent}, timeout))
      {
        case 0:
          _receiveEvent.Reset();
          return true;
        case WaitHandle.WaitTimeout:
        case 1:
          _cancellationEvent.Reset();
          return false;
        default:
          return true;
      }
    }

    /// <summary>
    /// Each call appends one chunk and either completes the message or queues another read that
    /// reuses the same state.
    /// </summary>
    private void ReceiveCallback(IAsyncResult asyncResult)
    {
      try
      {
        CommunicationState commState = (CommunicationState) asyncResult.AsyncState;

        SocketError errorCode;
        var bytesCount = commState.WorkSocket.EndReceive(asyncResult, out errorCode);
        if (bytesCount == 0 || errorCode != SocketError.Success)
        {
          MessageBox.Show(string.Format("Не удалось получить сообщение от BravaTro по адресу {0}:{1}, ошибка: {2}", 
            _pspEndpoint.Address, _pspEndpoint.Port, errorCode),
            Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
          lock (_lock)
          {
            _cancellationEvent.Set();
          }
          return;
        }
        int offset = 0;
        // The length header is read only from a first chunk of at least 4 bytes. In later chunks
        // ReceivedTotalSize is already 4 or more, so their bytes are treated as data.
        if (bytesCount >= 4 && commState.ReceivedTotalSize < 4)
        {
          // Расчет размера принимаемого пакета
          commState.IncomingPackageSize = BitConverter.ToInt32(commState.TemporaryBuffer, 0); 
          commState.IncomingPackageSize = commState.IncomingPackageSize + 4 + 2; // мы пишем размер в начало сообщения, но в самом сообщении еще конец строки ставим. 4 - int32 sizof, 2 - длинна 0x0D0x0A
          offset += 4; // чтобы пропустить размер в строке, который мы уже прочитали.
        }
        // Decodes only this chunk, skipping the 4 header bytes on the first chunk.
        var data = Encoding.GetEncoding(1251).GetString(commState.TemporaryBuffer, offset, bytesCount - offset);
        // The total counts the header bytes too, which is why 4 was added to the expected size.
        commState.ReceivedTotalSize += bytesCount;
        commState.Buffer.Append(data);

        // Worked example: a header value of 10 gives an expected size of 16. If a first chunk of 6
        // bytes arrives, 6 ≠ 16 and another read is queued. A second chunk of 10 bytes raises the
        // total to 16 and completes the message. Once complete, the first two characters are
        // removed from Buffer.
        if (commState.IncomingPackageSize == commState.ReceivedTotalSize && commState.ReceivedTotalSize > 2)
        {
          // приняли всё сообщение
          commState.Buffer.Remove(0, 2); //remove space, we don't need it
          lock(_lock)
          {
            _receiveEvent.Set();
          }
        }
        else
        {
          // приняли не всё сообщение - ждём ещё
          commState.WorkSocket.BeginReceive(commState.TemporaryBuffer, 0, commState.TemporaryBufferSize, SocketFlags.None, ReceiveCallback, commState);
        }
      }
      catch (Exception err)
      {
        MessageBox.Show(string.Format("Не удалось получить сообщение от BravaTro по адресу {0}:{1}, ошибка: {2}",
          _pspEndpoint.Address, _pspEndpoint.Port, err.Message),
          Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        lock(_lock)
        {
          _cancellationEvent.Set();
        }
      }
    }

    /// <summary>
    /// Closes the socket, giving queued data up to timeout seconds to be sent.
    /// </summary>
    public void Close(int timeout)
    {
      _socket.Close(timeout);
    }
  }
}
