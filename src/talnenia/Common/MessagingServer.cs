/*
 * Runs a named-pipe server that receives short text messages from other processes and raises
 * MessageReceivedEvent for each one. Start launches one background loop. Each pass of the loop
 * creates a pipe instance, waits for a single client, reads one message, hands it to the event and
 * closes the instance before the next pass. StopServer clears the shared _isThreadStarted flag and
 * disposes the current instance. MessengerClient.SendMessage writes the UTF-16 text that
 * ReadMessage decodes here.
 */
using System;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO.Pipes;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.Practices.Prism.Logging;

namespace talnenia.Common
{
    public static class MessagingServer
    {
        public delegate void MessageReceivedDelegate(string message);
        public static event MessageReceivedDelegate MessageReceivedEvent;

        private static NamedPipeServerStream _pipeServer;
        private static string _messaheRecieved;
        private static bool _isThreadStarted;

        public static void Start()
        {
            try
            {
                if (_isThreadStarted)
                {
                    //only 1 listening server is required (per user)
                    return;
                }

                _isThreadStarted = true;
                // The loop runs on a thread-pool task, so Start returns at once while the task
                // blocks in WaitForConnection between messages.
                Task.Run(() =>
                {
                    StartNewListeningInstance();
                });

            }
            catch (Exception ex)
            {
                Logging.Log(ex, Category.Debug);
            }
        }

        public static void StopServer()
        {
            // The loop tests this flag only at the top of each pass.
            _isThreadStarted = false;
            try
            {
                if (_pipeServer?.IsConnected ?? false)
                {
                    _pipeServer?.Disconnect();
                }
                _pipeServer?.Dispose();
            }
            catch { /*do nothing*/ }
        }

        private static void StartNewListeningInstance()
        {
            while (_isThreadStarted)
            {
                try
                {
                    PipeSecurity pipeSa = new PipeSecurity();
                    // Grants the built-in Users group access so processes of other users or
                    // integrity levels can connect, but not create instances of this pipe.
                    pipeSa.AddAccessRule(new PipeAccessRule(
                        new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                        PipeAccessRights.ReadWrite |
                        PipeAccessRights.ReadPermissions, AccessControlType.Allow));
                    // Only this user's processes may create further instances.
                    pipeSa.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, AccessControlType.Allow));

                    // The value -1 equals NamedPipeServerStream.MaxAllowedServerInstances, so this
                    // call sets no cap on instances with this name. Both buffers are 1024 bytes.
                    using (_pipeServer = new NamedPipeServerStream(CommonConstants.MessagingNamedPipe,
                        PipeDirection.InOut,
                        -1,
                        PipeTransmissionMode.Byte,
                        PipeOptions.None,
                        1024, 1024, pipeSa))
                    {
                        _pipeServer.WaitForConnection();
                        _messaheRecieved = ReadMessage(_pipeServer);

                        // A message that arrives before anyone subscribes is held here instead of
                        // being dropped. The loop polls every 100 ms while the pipe stays open.
                        while (MessageReceivedEvent == null)
                        {
                            Thread.Sleep(100);
                        }
                        // Handlers run on this background thread, and the next client is not
                        // accepted until they return.
                        MessageReceivedEvent?.Invoke(_messaheRecieved);
                        _pipeServer.Close();
                    }
                }
                catch (Exception ex)
                {
                    Logging.Log(ex, Category.Warn);
                    Thread.Sleep(500); //avoid overcrowding
                    // An error ends only this instance; the loop goes on until StopServer.
                }
            }
        }

        private static string ReadMessage(NamedPipeServerStream pipe)
        {

            try
            {
                UnicodeEncoding streamEncoding = new UnicodeEncoding();
                byte[] ByteMessage = new byte[256];
                // This is a single Read of at most 256 bytes. Each UTF-16 character takes 2 bytes,
                // so at most 128 characters of a message are returned, and a shorter read returns
                // fewer.
                int i = pipe.Read(ByteMessage, 0, 256);

                return streamEncoding.GetString(ByteMessage, 0, i);
            }
            catch (Exception ex)
            {
                Logging.Log(ex, Category.Debug);
            }
            // When reading fails, this empty string is still passed on to the event.
            return "";
        }
    }
}
