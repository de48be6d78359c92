// Stand-in for the remote time service SynchronizedTime asks: a local HTTP server answering the Unix time in seconds as plain text.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class TimeServiceStub
    {
        static HttpListener listener;

        public static void Start(int port)
        {
            Stop();
            var l = listener = new HttpListener();
            l.Prefixes.Add("http://127.0.0.1:" + port + "/");
            l.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = l.GetContext();
                        string now = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                        byte[] body = Encoding.ASCII.GetBytes(now);
                        c.Response.ContentType = "text/plain";
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                        Debug.Log("Time service: answered " + now);
                    }
                }
                catch (Exception) { } // the listener was stopped
            }) { IsBackground = true }.Start();
        }

        public static void Stop()
        {
            if (listener != null) listener.Close();
            listener = null;
        }
    }
}
