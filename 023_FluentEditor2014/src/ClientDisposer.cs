/*
 * Closes a TCP client and then disposes its underlying socket, which is read before closing; a
 * null client is ignored.
 */
using System.Net.Sockets;

namespace FluentEditor2014
{
    public static class ClientDisposer
    {
        public static void disposeClient(TcpClient client)
        {
            if (client != null)
            {
                Socket socket = client.Client;
                client.Close();
                socket.Dispose();
            }
        }
    }
}
