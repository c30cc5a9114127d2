// Stand-in for Google's geocoding service, which no machine here reaches. It answers only what
// ParserHelper.IsInChina asks: GET .../maps/api/geocode/json?latlng=LAT,LNG (any path) gives status "OK"
// and a result with the country "CN" for a point in a bounding box of mainland China, else
// status "ZERO_RESULTS". Run: mono GeocodeServer.exe PORT (it listens on 127.0.0.1).
using System;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace GeocodeServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("Geocoding stand-in on http://127.0.0.1:{0}/maps/api/geocode/json", args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext());
                    }
                    catch
                    {
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            var latlng = (context.Request.QueryString["latlng"] ?? "").Split(',');
            decimal lat = 0, lng = 0;
            bool inChina = latlng.Length == 2
                && decimal.TryParse(latlng[0], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                && decimal.TryParse(latlng[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lng)
                && lat >= 18m && lat <= 54m && lng >= 73m && lng <= 135m;
            var json = inChina
                ? "{\"status\":\"OK\",\"results\":[{\"address_components\":[{\"long_name\":\"China\",\"short_name\":\"CN\",\"types\":[\"country\",\"political\"]}]}]}"
                : "{\"status\":\"ZERO_RESULTS\",\"results\":[]}";
            var body = Encoding.UTF8.GetBytes(json);
            var response = context.Response;
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
