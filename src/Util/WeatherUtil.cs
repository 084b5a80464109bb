/*
 * Downloads JSON over HTTP and maps it onto a city list or a one-day weather record. HttpGet
 * returns the response body as UTF-8 text, unzipping gzip bodies, and returns null if anything
 * fails, so both public methods treat a null or empty body like an empty URL and return an empty
 * result. GetCityInfo turns each property of a flat JSON object into a City. GetWeatherInfo reads
 * a status code and, only when it is 1000, fills a Weather from the first forecast entry after
 * stripping text wrappers. JSON parse errors are not caught and reach the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace Hidpanel.Util
{
    /// <summary>
    /// 天气工具类
    /// </summary>
    public class WeatherUtil
    {

        /// <summary>
        /// 发送get请求
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private static String HttpGet(String url)
        {
            // This stays null if the request, the response or the read throws, because the empty
            // catch below swallows every exception.
            String result = null;
            HttpWebResponse webResponse = null;
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Method = "Get";
                webRequest.ContentType = "text/html;charset=UTF-8";
                webResponse = (HttpWebResponse)webRequest.GetResponse();
                Stream responseStream = webResponse.GetResponseStream();

                String contentEncoding = webResponse.ContentEncoding;
                // Only gzip is handled; a body with another content encoding is read as it
                // arrives.
                if (contentEncoding.ToLower() == "gzip")
                {
                    responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
                }
                StreamReader sr = new StreamReader(responseStream, Encoding.UTF8);
                result = sr.ReadToEnd();
                sr.Close();
                responseStream.Close();
            }
            catch { }
            finally { webResponse?.Close(); }
            // The finally block closes the response on both the success path and the failure path
            // before the result is returned.
            return result;
        }

        /// <summary>
        /// 获取地区列表信息
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static List<City> GetCityInfo(String url)
        {
            // An empty list is the result for an empty URL, a failed request or an empty body.
            List<City> Citys = new List<City>();
            if(!String.IsNullOrEmpty(url))
            {
                String result = HttpGet(url);
                if(!String.IsNullOrEmpty(result))
                {
                    JObject jo = (JObject)JsonConvert.DeserializeObject(result);

                    foreach(  KeyValuePair<String, JToken> keyValuePair in jo)
                    {
                        // The JSON must be one object whose keys are codes and whose values are
                        // names; {"101": "X"} gives one City with Code "101" and Name "X".
                        City city = new City() { Code = keyValuePair.Key, Name = keyValuePair.Value.ToString()};
                        Citys.Add(city);
                    }
                }
            }
            return Citys;
        }

        /// <summary>
        /// 获取天气信息
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static Weather GetWeatherInfo(string url)
        {
            Weather weather = new Weather();
            if(!String.IsNullOrEmpty(url))
            {
                String result = HttpGet(url);
                if (!String.IsNullOrEmpty(result))
                {
                    JObject jo = (JObject)JsonConvert.DeserializeObject(result);
                    // Status is read before anything else. If it is not 1000, the method returns
                    // this Weather with only Status set and the other fields left null.
                    weather.Status = Convert.ToInt32(jo["status"].ToString());
                    if(weather.Status == 1000)
                    {
                        JObject jdata = (JObject)jo["data"];
                        weather.City = jdata["city"].ToString();
                        // Only the first forecast entry is used, and any later days are ignored.
                        JObject weather_info = (JObject)((JArray)jdata["forecast"])[0];
                        weather.Date = weather_info["date"].ToString();
                        // The labels "高温 " and "低温 " are removed, so only the temperature text is
                        // left in High and Low.
                        weather.High = weather_info["high"].ToString().Replace("高温 ", "");
                        weather.Low = weather_info["low"].ToString().Replace("低温 ", "");
                        weather.Fengxiang = weather_info["fengxiang"].ToString();
                        weather.Type = weather_info["type"].ToString();
                        // The CDATA wrapper is removed so that Fengli holds only the wind strength
                        // text.
                        weather.Fengli = weather_info["fengli"].ToString().Replace("<![CDATA[", "").Replace("]]>", "");
                    }
                }
            }
            // When no request was made, this is a new Weather with Status 0 and every string null.
            return weather;
        }
    }

    /// <summary>
    /// 天气实体类
    /// </summary>
    public class Weather
    {
        /// <summary>
        /// Plain property bag; each property only reads or writes its field.
        /// </summary>
        private int _status;
        /// <summary>
        /// 状态
        /// </summary>
        public int Status { get => _status; set => _status = value; }

        private String _city;
        /// <summary>
        /// 城市
        /// </summary>
        public string City { get => _city; set => _city = value; }

        private String _date;
        /// <summary>
        /// 天气时间
        /// </summary>
        public string Date { get => _date; set => _date = value; }

        private String _high;
        /// <summary>
        /// 高温
        /// </summary>
        public string High { get => _high; set => _high = value; }

        private String _low;
        /// <summary>
        /// 低温
        /// </summary>
        public string Low { get => _low; set => _low = value; }

        private String _fengxiang;
        /// <summary>
        /// 风向
        /// </summary>
        public string Fengxiang { get => _fengxiang; set => _fengxiang = value; }

        private String _type;
        /// <summary>
        /// 天气类型
        /// </summary>
        public string Type { get => _type; set => _type = value; }

        private String _fengli;
        /// <summary>
        /// 风力
        /// </summary>
        public string Fengli { get => _fengli; set => _fengli = value; }
    }
}
