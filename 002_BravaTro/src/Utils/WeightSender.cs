/*
 * Sends one weight reading over TCP to port 6012 at the address in
 * Global.setting.WeightReceiverIp, opening a new connection for each call. Send waits on the
 * asynchronous connect and send handles with 5-second limits, then starts a disconnect whose
 * callback closes the socket. The payload is a 4-byte big-endian length, the bytes "OK" and the
 * weight as an 8-byte big-endian double. Every failure goes through LogError, which also sets
 * Global.ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace BravaTro.Utils
{
    public class WeightSender
    {
        /// <summary>
        /// Set on every call so that LogError and the success message can name the endpoint.
        /// </summary>
        private IPEndPoint _receiverEndPoint;
        public WeightSender() { }

        public void Send(double weight)
        {
            Socket weightSenderSocket = null;
            try
            {
                // An invalid address throws before the endpoint is replaced, so LogError reports
                // the previous endpoint, or the raw setting when no earlier call set one.
                IPAddress receiverIpAddress = IPAddress.Parse(Global.setting.WeightReceiverIp);
                _receiverEndPoint = new IPEndPoint(receiverIpAddress, 6012);
                weightSenderSocket = new Socket(
                    _receiverEndPoint.AddressFamily,
                    SocketType.Stream,
                    ProtocolType.Tcp);

                IAsyncResult connectResult = weightSenderSocket.BeginConnect(_receiverEndPoint, ConnectCallback, weightSenderSocket);
                // Both a timeout and a finished but failed connect lead to the throw. A refused
                // connection is logged by ConnectCallback and again by the catch below.
                if (!connectResult.AsyncWaitHandle.WaitOne(5000) || !weightSenderSocket.Connected)
                {
                    throw new Exception("Connection timeout.");
                }
                connectResult.AsyncWaitHandle.Close();

                byte[] package = this.PreparePackage(weight);

                var exchangeState = new ExchangeState
                {
                    WorkSocket = weightSenderSocket,
                    Buffer = package
                };
                IAsyncResult sendResult = exchangeState.WorkSocket.BeginSend(
                    exchangeState.Buffer,
                    0,
                    exchangeState.Buffer.Length,
                    SocketFlags.None,
                    null,
                    exchangeState);

                if (!sendResult.AsyncWaitHandle.WaitOne(5000))
                {
                    throw new Exception("Send timeout.");
                }
                SendCallback(sendResult); //завершаем отправку здесь же: её ошибка не даёт сообщить об успехе
                sendResult.AsyncWaitHandle.Close();

                // The socket is closed in DisconnectCallback, and the success message below is
                // logged before that happens.
                exchangeState.WorkSocket.BeginDisconnect(true, DisconnectCallback, exchangeState);
            }
            catch (Exception ex)
            {
                LogError(ex);
                if (weightSenderSocket != null)
                    weightSenderSocket.Close();
                return;
            }

            string message = String.Format("Successfully sent weight to the receiver on address {0}:{1}",
                _receiverEndPoint.Address,
                _receiverEndPoint.Port);
            Global.logger.AddInfo(message);
        }

        /// <summary>
        /// The length field is 2 + 8 = 10: it covers "OK" and the weight but not itself, giving 14
        /// bytes in all. On little-endian hosts the bytes are reversed so that numbers go out most
        /// significant byte first.
        /// </summary>
        private byte[] PreparePackage(double weight)
        {
            byte[] okBytes = Encoding.UTF8.GetBytes("OK");
            byte[] totalSize = BitConverter.GetBytes(okBytes.Length + 8);
            byte[] weightBytes = BitConverter.GetBytes(weight);

            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(totalSize);
                Array.Reverse(weightBytes);
            }

            var packageData = new List<byte>();
            packageData.AddRange(totalSize);
            packageData.AddRange(okBytes);
            packageData.AddRange(weightBytes);

            return packageData.ToArray();
        }

        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket weightSenderSocket = (Socket)ar.AsyncState;
                weightSenderSocket.EndConnect(ar);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }

        /// <summary>
        /// Called directly by Send. Zero bytes sent or a socket error throws a SocketException,
        /// which Send's catch logs before closing the socket.
        /// </summary>
        private void SendCallback(IAsyncResult ar)
        {
            var exchangeState = (ExchangeState)ar.AsyncState;
            SocketError socketError;
            int bytesSent = exchangeState.WorkSocket.EndSend(ar, out socketError);

            if (bytesSent == 0 || socketError != SocketError.Success)
            {
                throw new SocketException((int)socketError);
            }
        }

        /// <summary>
        /// The finally block closes the socket whether or not EndDisconnect succeeds.
        /// </summary>
        private void DisconnectCallback(IAsyncResult ar)
        {
            try
            {
                var exchangeState = (ExchangeState)ar.AsyncState;
                exchangeState.WorkSocket.EndDisconnect(ar);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
            finally
            {
                ((ExchangeState)ar.AsyncState).WorkSocket.Close();
            }
        }

        /// <summary>
        /// When no endpoint is set, it falls back to the configured address text and port 6012.
        /// </summary>
        private void LogError(Exception ex)
        {
            Global.ErrorMessage = "Не удалось отправить вес!";
            object address = _receiverEndPoint != null ? (object)_receiverEndPoint.Address : Global.setting.WeightReceiverIp;
            object port = _receiverEndPoint != null ? (object)_receiverEndPoint.Port : 6012;
            string errorMessage = string.Format(
                "Error occured while trying to send weight to the remote endpoint {0}:{1}, message: {2}",
                address,
                port,
                ex.Message);
            Global.logger.AddError(errorMessage);
            string stackTraceMessage = String.Format("Trace of the exception: {0}", ex.StackTrace);
            Global.logger.AddDebug(stackTraceMessage);
        }

        /// <summary>
        /// Carries the socket and payload through the asynchronous send and disconnect as their
        /// state object.
        /// </summary>
        private class ExchangeState
        {
            public Socket WorkSocket { get; set; }
            public byte[] Buffer { get; set; }
        }
    }
}
