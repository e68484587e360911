/*
 * Closes a TcpClient and then disposes its underlying socket, ignoring a null client.
 */
using System.Net.Sockets;

namespace FluentEditor2015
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
