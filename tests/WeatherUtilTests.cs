/*
 * Tests WeatherUtil's city and weather fetching against a one-shot HTTP server on the loopback
 * address. ServeOnce starts a listener and returns its url at once, then answers the first
 * connection on a background task. Because of that, each WeatherUtil call needs its own ServeOnce.
 * The weather test serves the same body plain and gzip-compressed, and both must decode alike.
 */
using Hidpanel.Util;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Hidpanel.Tests
{
    public class WeatherUtilTests
    {
        /// <summary>
        /// Answers one request on 127.0.0.1 with the body, gzip-encoded if asked, and gives its url.
        /// </summary>
        private static string ServeOnce(string body, bool gzip = false)
        {
            byte[] content = Encoding.UTF8.GetBytes(body);
            if (gzip)
            {
                // The GZipStream must be disposed before ToArray so the gzip footer gets written.
                // The compressed length then goes into Content-Length.
                MemoryStream zipped = new MemoryStream();
                using (GZipStream zip = new GZipStream(zipped, CompressionMode.Compress))
                {
                    zip.Write(content, 0, content.Length);
                }
                content = zipped.ToArray();
            }
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint once
            // the listener has started.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader request = new StreamReader(stream);
                    // Consumes the request header lines up to the blank line, or the end of the
                    // stream, before answering.
                    while (!string.IsNullOrEmpty(request.ReadLine())) { }
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + content.Length
                        + (gzip ? "\r\nContent-Encoding: gzip" : "") + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(content, 0, content.Length);
                }
                // Stopping after one client means a second request to the same url fails.
                listener.Stop();
            });
            return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
        }

        [Fact]
        public void GetCityInfoGivesOneCityForEachCode()
        {
            List<City> cities = WeatherUtil.GetCityInfo(ServeOnce("{\"101010100\":\"北京\",\"101020100\":\"上海\"}"));
            // The cities come back in the order of the JSON object's keys.
            Assert.Equal(2, cities.Count);
            Assert.Equal("101010100", cities[0].Code);
            Assert.Equal("北京", cities[0].Name);
            Assert.Equal("101020100", cities[1].Code);
            Assert.Equal("上海", cities[1].Name);
            // An empty url gives an empty list rather than an exception.
            Assert.Empty(WeatherUtil.GetCityInfo(""));
        }

        [Fact]
        public void GetWeatherInfoReadsTheFirstForecast()
        {
            const string body = "{\"status\":1000,\"data\":{\"city\":\"北京\",\"forecast\":["
                + "{\"date\":\"15日星期二\",\"high\":\"高温 5℃\",\"low\":\"低温 -3℃\",\"fengxiang\":\"北风\",\"type\":\"晴\",\"fengli\":\"<![CDATA[3级]]>\"},"
                + "{\"date\":\"16日星期三\",\"high\":\"高温 7℃\",\"low\":\"低温 -1℃\",\"fengxiang\":\"南风\",\"type\":\"多云\",\"fengli\":\"<![CDATA[2级]]>\"}]}}";
            foreach (bool gzip in new[] { false, true })
            {
                Weather weather = WeatherUtil.GetWeatherInfo(ServeOnce(body, gzip));
                Assert.Equal(1000, weather.Status);
                Assert.Equal("北京", weather.City);
                Assert.Equal("15日星期二", weather.Date);
                // The label before the space is stripped from high and low, leaving just the
                // temperature.
                Assert.Equal("5℃", weather.High);
                Assert.Equal("-3℃", weather.Low);
                Assert.Equal("北风", weather.Fengxiang);
                Assert.Equal("晴", weather.Type);
                // The CDATA wrapper around fengli is removed.
                Assert.Equal("3级", weather.Fengli);
            }

            // A non-success status with no data object still returns a Weather. Its status is set
            // and its forecast fields are left null.
            Weather refused = WeatherUtil.GetWeatherInfo(ServeOnce("{\"status\":1002,\"desc\":\"invalid-citykey\"}"));
            Assert.Equal(1002, refused.Status);
            Assert.Null(refused.City);
            Assert.Null(refused.High);
        }
    }
}
