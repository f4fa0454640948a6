/*
 * Exchanges JSON with the web server and returns the parsed reply. Get and Post both go through
 * Send, which builds the URL from ServerUrl, the escaped shop user name and the given path, and
 * serializes any body as UTF-8 JSON. The reply is deserialized into dictionaries, arrays and
 * primitives. An error reply with a body becomes an InvalidOperationException carrying the
 * server's reason, and a failure with no response is rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using GalveVan.Config;

namespace GalveVan.Lib.RemoteAccess
{
    /// <summary>
    /// 与网站服务器（设置 ServerUrl）交换 JSON。路径前缀为店铺用户名。
    /// </summary>
    public static class Server
    {
        public static object Get(string path)
        {
            return Send("GET", path, null);
        }

        public static object Post(string path, object body)
        {
            return Send("POST", path, body);
        }

        private static object Send(string method, string path, object body)
        {
            // Trailing slashes on ServerUrl are trimmed so exactly one slash follows it. Only the
            // user name is escaped; path is appended as given.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ApplicationConfig.ServerUrl.TrimEnd('/') + "/"
                + Uri.EscapeDataString(ApplicationConfig.USER_NAME) + "/" + path);
            request.Method = method;
            request.Timeout = 15000;
            // No proxy is used, so requests go straight to ServerUrl.
            request.Proxy = null;
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(body));
                request.ContentType = "application/json; charset=utf-8";
                using (Stream s = request.GetRequestStream())
                {
                    s.Write(data, 0, data.Length);
                }
            }
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    // MaxJsonLength is raised so large replies deserialize without hitting the
                    // serializer's default limit.
                    return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(reader.ReadToEnd());
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                {
                    // Timeouts and connection failures have no response and propagate as the
                    // original WebException.
                    throw;
                }
                string text;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                {
                    text = reader.ReadToEnd();
                }
                // 服务器以 {"error": "原因"} 说明拒绝的原因。
                Dictionary<string, object> error = text.StartsWith("{") ? new JavaScriptSerializer().DeserializeObject(text) as Dictionary<string, object> : null;
                // A body that is not a JSON object, or has no error key, becomes the message
                // verbatim.
                throw new InvalidOperationException(error != null && error.ContainsKey("error") ? Convert.ToString(error["error"]) : text);
            }
        }
    }
}
