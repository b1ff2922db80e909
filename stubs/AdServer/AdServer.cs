// Stand-in for the game's ad server: answers each GET with the file at FOLDER plus the URL's path,
// 404 where there is none. With http_proxy pointing at it, it takes the requests sent to any host.
using System.Net;

public static class AdServer
{
    public static void Serve(int port, string folder)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://*:" + port + "/");
        listener.Start();
        Task.Run(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string file = Path.Join(folder, context.Request.Url.AbsolutePath);
                if (File.Exists(file))
                {
                    context.Response.OutputStream.Write(File.ReadAllBytes(file));
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        });
    }

    static void Main(string[] args)
    {
        Serve(int.Parse(args[0]), args[1]);
        Console.WriteLine("Serving " + args[1] + " on port " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }
}
