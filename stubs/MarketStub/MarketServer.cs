// Stand-in for the marketplace server, which is not available here. A small working replacement:
// an HttpListener on 127.0.0.1 that keeps its data (item categories, and per shop user: shop
// categories, shipping templates, items, consumer-protection status) in a JSON file that it reads at
// start and writes on every change. It serves only what GalveVan calls; what is uploaded is what is
// downloaded later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace MarketStub
{
    public class MarketServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFile;
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private Dictionary<string, object> data;

        /// <summary>dataFile is created from seed.json beside the program when it does not exist.</summary>
        public MarketServer(int port, string dataFile)
        {
            this.dataFile = dataFile;
            if (!File.Exists(dataFile))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"), dataFile);
            }
            data = (Dictionary<string, object>)json.DeserializeObject(File.ReadAllText(dataFile, Encoding.UTF8));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(delegate()
            {
                while (listener.IsListening)
                {
                    try { Handle(listener.GetContext()); }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                    catch (InvalidOperationException) { }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Stop();
            listener.Close();
        }

        /// <summary>GET/POST /{user}/{resource}: version, user, classes, categories, templates, items.</summary>
        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            object answer;
            try
            {
                lock (this)
                {
                    answer = Answer(context.Request);
                }
            }
            catch (ArgumentException ex)
            {
                status = 400;
                answer = Error(ex.Message);
            }
            catch (KeyNotFoundException ex)
            {
                status = 404;
                answer = Error(ex.Message);
            }
            catch (Exception ex)
            {
                status = 500;
                answer = Error(ex.Message);
            }
            byte[] body = Encoding.UTF8.GetBytes(json.Serialize(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static Dictionary<string, object> Error(string message)
        {
            Dictionary<string, object> error = new Dictionary<string, object>();
            error["error"] = message;
            return error;
        }

        private object Answer(HttpListenerRequest request)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            if (path.Length != 2)
            {
                throw new KeyNotFoundException("没有这个地址");
            }
            string user = Uri.UnescapeDataString(path[0]);
            Dictionary<string, object> shops = (Dictionary<string, object>)data["shops"];
            if (!shops.ContainsKey(user))
            {
                throw new KeyNotFoundException("没有这个店铺：" + user);
            }
            Dictionary<string, object> shop = (Dictionary<string, object>)shops[user];
            switch (request.HttpMethod + " " + path[1])
            {
                case "GET version": return Pick(data, "version");
                case "GET user": return Pick(shop, "xb_status");
                case "GET classes": return data["classes"];
                case "GET categories": return shop["categories"];
                case "GET templates": return shop["templates"];
                case "GET items": return Items(shop, request.QueryString["cat"]);
                case "POST items":
                    using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        return Store(shop, (Dictionary<string, object>)json.DeserializeObject(reader.ReadToEnd()));
                    }
            }
            throw new KeyNotFoundException("没有这个地址");
        }

        private static Dictionary<string, object> Pick(Dictionary<string, object> from, string key)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            result[key] = from[key];
            return result;
        }

        /// <summary>The shop's items, or only those in shop category cat.</summary>
        private static ArrayList Items(Dictionary<string, object> shop, string cat)
        {
            ArrayList result = new ArrayList();
            foreach (Dictionary<string, object> item in (IEnumerable)shop["items"])
            {
                if (cat == null || ((IList)item["shop_cats"]).Contains(cat))
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>Creates (iid "0") or updates an item; an item without a title is refused.</summary>
        private object Store(Dictionary<string, object> shop, Dictionary<string, object> item)
        {
            if (!item.ContainsKey("item_name") || Convert.ToString(item["item_name"]).Trim().Length == 0)
            {
                throw new ArgumentException("商品标题不能为空");
            }
            if (!item.ContainsKey("shop_cats"))
            {
                item["shop_cats"] = new ArrayList();
            }
            ArrayList items = new ArrayList((ICollection)shop["items"]);
            shop["items"] = items;
            string iid = Convert.ToString(item.ContainsKey("iid") ? item["iid"] : "0");
            int index = items.Count;
            if (iid == "0" || iid == "")
            {
                int next = Convert.ToInt32(shop["next_iid"]);
                shop["next_iid"] = next + 1;
                iid = next.ToString();
            }
            else
            {
                index = -1;
                for (int i = 0; i < items.Count; i++)
                {
                    if (Convert.ToString(((Dictionary<string, object>)items[i])["iid"]) == iid) index = i;
                }
                if (index < 0)
                {
                    throw new KeyNotFoundException("没有这个商品：" + iid);
                }
            }
            item["iid"] = iid;
            if (index == items.Count) items.Add(item); else items[index] = item;
            File.WriteAllText(dataFile, json.Serialize(data), Encoding.UTF8);
            return Pick(item, "iid");
        }
    }

    internal static class Program
    {
        /// <summary>MarketStub.exe PORT DATAFILE</summary>
        private static void Main(string[] args)
        {
            MarketServer server = new MarketServer(args.Length > 0 ? int.Parse(args[0]) : 8790,
                args.Length > 1 ? args[1] : "market.json");
            server.Start();
            Console.WriteLine("marketplace stand-in on 127.0.0.1:" + (args.Length > 0 ? args[0] : "8790"));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
