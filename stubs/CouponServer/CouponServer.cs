// Stand-in for the coupon server: an HTTP proxy on 127.0.0.1 that refuses every request (and so every code).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class CouponServer
{
    private const string S_REFUSAL = "coupon refused";

    // Serves on background threads and returns at once; the host keeps its process alive.
    public static void Start(int port)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Thread thread = new Thread(delegate ()
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                ThreadPool.QueueUserWorkItem(delegate (object state)
                {
                    refuse(client);
                });
            }
        });
        thread.IsBackground = true;
        thread.Start();
        Console.WriteLine("coupon server on 127.0.0.1:" + port);
    }

    private static void refuse(TcpClient client)
    {
        using (client)
        {
            try
            {
                client.ReceiveTimeout = 5000;
                NetworkStream stream = client.GetStream();
                string requestLine = readHead(stream);
                Console.WriteLine("coupon server refused: " + requestLine);
                byte[] body = Encoding.ASCII.GetBytes(S_REFUSAL);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Type: text/plain\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
        }
    }

    // Reads the request up to the blank line after its headers and gives back its first line.
    private static string readHead(NetworkStream stream)
    {
        StringBuilder head = new StringBuilder();
        int b;
        while ((b = stream.ReadByte()) >= 0)
        {
            head.Append((char)b);
            if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
            {
                break;
            }
        }
        string text = head.ToString();
        int end = text.IndexOf("\r\n");
        return end >= 0 ? text.Substring(0, end) : text;
    }
}
