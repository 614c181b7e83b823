// Stand-in for one Moxa ioLogik I/O module (a device, which is not rebuilt here): an HTTP server on
// 127.0.0.1 that keeps each channel's status and mode and answers the REST resources and CGI queries
// that MoxaCommunicator sends. Inputs are set from outside (its console or a test), outputs by requests.
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace MoxaIODevice
{
    /// <summary>
    /// One module with its inputs and its digital or relay outputs, served on 127.0.0.1 at a port.
    /// </summary>
    public class IoModule
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly TextWriter log;
        private readonly string outputKind;

        public IoModule(int port, int inputsCount, int outputsCount, bool relayOutputs, TextWriter log)
        {
            InputStatus = new int[inputsCount];
            OutputStatus = new int[outputsCount];
            OutputMode = new int[outputsCount];
            outputKind = relayOutputs ? "relay" : "do";
            this.log = log;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public int[] InputStatus { get; }
        public int[] OutputStatus { get; }
        public int[] OutputMode { get; }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops answering, as a module that is switched off.
        /// </summary>
        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string answer;
                lock (this)
                {
                    answer = Answer(context.Request.HttpMethod, context.Request.Url, body);
                }
                log.WriteLine("{0} {1} {2}-> {3}", context.Request.HttpMethod, context.Request.RawUrl, body, answer ?? "404");
                context.Response.StatusCode = answer == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(answer ?? "");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The answer to one request, or null for a resource that the module does not have.
        /// </summary>
        private string Answer(string method, Uri url, string body)
        {
            string[] segments = url.AbsolutePath.Trim('/').Split('/');
            if (url.AbsolutePath.StartsWith("/api/slot/0/io/") && segments.Length == 5 && method == "GET")
            {
                if (segments[4] == "di")
                {
                    return Channels("di", InputStatus, new int[InputStatus.Length]);
                }
                return segments[4] == outputKind ? Channels(outputKind, OutputStatus, OutputMode) : null;
            }
            if (url.AbsolutePath.StartsWith("/api/slot/0/io/" + outputKind + "/") && segments.Length == 7 && method == "POST")
            {
                // The body names the channel and field again: {"slot":0,"io":{"do":{"2":{"doStatus":1}}}}.
                int index = int.Parse(segments[5]);
                JToken value = JObject.Parse(body).SelectToken(string.Format("io.{0}.{1}.{2}", outputKind, index, segments[6]));
                int[] target = segments[6] == outputKind + "Status" ? OutputStatus : segments[6] == outputKind + "Mode" ? OutputMode : null;
                if (value == null || target == null || index >= target.Length)
                {
                    return null;
                }
                target[index] = (int)value;
                return "{\"slot\":0}";
            }
            if (url.AbsolutePath == "/getParam.cgi" || url.AbsolutePath == "/setParam.cgi")
            {
                return Cgi(url.AbsolutePath == "/setParam.cgi", Uri.UnescapeDataString(url.Query.TrimStart('?')));
            }
            return null;
        }

        private static string Channels(string kind, int[] status, int[] mode)
        {
            var channels = new JArray(Enumerable.Range(0, status.Length).Select(i =>
                new JObject { { kind + "Index", i }, { kind + "Mode", mode[i] }, { kind + "Status", status[i] } }));
            return new JObject { { "slot", 0 }, { "io", new JObject { { kind, channels } } } }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Answers each "NAME_NN=?" with "NAME_NN=value&lt;br&gt;"; a set query writes the value first.
        /// </summary>
        private string Cgi(bool set, string query)
        {
            var answer = new StringBuilder();
            foreach (string pair in query.Split('&'))
            {
                string[] parts = pair.Split('=');
                string[] name = parts[0].Split('_');
                int index;
                if (parts.Length != 2 || name.Length != 2 || !int.TryParse(name[1], out index))
                {
                    return null;
                }
                int[] channels = name[0] == "DIStatus" && !set ? InputStatus : name[0] == "DOStatus" ? OutputStatus : name[0] == "DOMode" ? OutputMode : null;
                if (channels == null || index >= channels.Length)
                {
                    return null;
                }
                if (set)
                {
                    channels[index] = int.Parse(parts[1]);
                }
                answer.AppendFormat("{0}={1}<br>", parts[0], channels[index]);
            }
            return answer.ToString();
        }
    }
}
