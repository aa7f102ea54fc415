/*
 * Sends one text message per call to a named pipe on the local machine. SendMessage targets the
 * pipe that MessagingServer listens on, and SendMsgToTrayApp targets the tray pipe. Both encode
 * with UnicodeEncoding to match the server's decoding. Each call opens, writes, flushes and closes
 * its own connection, returning true only after the write has completed.
 */
using System;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;

namespace talnenia.Common
{
    public class MessengerClient
    {
        public MessengerClient(){ }

        public static bool SendMessage(string message, int timeout = 5000)
        {
            try
            {
                // "." names the local machine. The Impersonation level lets the server act with
                // this client's identity.
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(Pr.X("."), CommonConstants.MessagingNamedPipe, PipeDirection.InOut,
                   PipeOptions.None, TokenImpersonationLevel.Impersonation))
                {
                    // The timeout is in milliseconds. If no server instance accepts in time, a
                    // TimeoutException is thrown and caught below.
                    pipeClient.Connect(timeout);
                    UnicodeEncoding streamEncoding = new UnicodeEncoding();
                    // For example, "hi" becomes 4 bytes in little-endian UTF-16, with no byte
                    // order mark, because GetBytes adds no preamble.
                    byte[] ByteMessage = streamEncoding.GetBytes(message);
                    int BytesCount = ByteMessage.Length;
                    // No terminator is written; the server decodes the bytes it read.
                    pipeClient.Write(ByteMessage, 0, BytesCount);
                    pipeClient.Flush();

                    pipeClient.Close();

                    return true;
                }
            }
            catch (TimeoutException ex)
            {
                //ignore time out exception  
            }
            catch (Exception ex)
            {
                // Timeouts return false without logging. Any other error is logged in the
                // Exception category before false is returned.
                Logging.Log(ex, Microsoft.Practices.Prism.Logging.Category.Exception);
            }
            return false;
        }

        public static bool SendMsgToTrayApp(string message, int timeout = 5000)
        {
            try
            {
                using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(Pr.X("."), CommonConstants.TrayMessageNamedPipe, PipeDirection.InOut,
                       PipeOptions.None, TokenImpersonationLevel.Impersonation))
                {
                    pipeClient.Connect(timeout);
                    UnicodeEncoding streamEncoding = new UnicodeEncoding();
                    byte[] ByteMessage = streamEncoding.GetBytes(message);
                    int BytesCount = ByteMessage.Length;
                    // This uses the same wire format as SendMessage, so a receiver that decodes
                    // UTF-16 reads it the same way.
                    pipeClient.Write(ByteMessage, 0, BytesCount);
                    pipeClient.Flush();

                    pipeClient.Close();

                    return true;
                }
            }
            catch (TimeoutException ex)
            {
                //ignore time out exception  
            }
            catch (Exception ex)
            {
                Logging.Log(ex, Microsoft.Practices.Prism.Logging.Category.Exception);
            }
            return false;
        }
    }
}
