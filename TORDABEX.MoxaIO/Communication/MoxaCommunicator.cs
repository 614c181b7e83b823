/*
 * Polls one networked I/O device over HTTP on a background task and reports digital input and
 * output or relay status through events, using JSON REST resources or CGI query strings as the
 * settings choose. The constructor copies the settings and prepares a RestClient for the device's
 * base URL. Start builds the status requests, then each pass reads inputs and outputs, updates a
 * no-response counter that drives ConnectionEstablished and ConnectionLost, raises the status
 * events and sleeps. SetOutputStatus and SetOutputMode send one channel change on the caller's
 * thread. Stop ends the loop through a flag and a cancellation token.
 */
using Newtonsoft.Json;
using RestSharp;
using TORDABEX.MoxaIO.Configuration;
using TORDABEX.MoxaIO.Entities;
using TORDABEX.UtilsMoxa.Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TORDABEX.MoxaIO.Communication
{
    internal class MoxaCommunicator
    {
        /// <summary>
        /// REST status resources for slot 0; in Api mode MoxaOutputType picks between the do and
        /// relay output paths.
        /// </summary>
        public const string DI_API_STATUS_REQUEST = "/api/slot/0/io/di";
        public const string DO_API_STATUS_REQUEST = "/api/slot/0/io/do";
        public const string RO_API_STATUS_REQUEST = "/api/slot/0/io/relay";

        /// <summary>
        /// {0} is the channel index as a plain integer, so channel 2 gives
        /// /api/slot/0/io/do/2/doStatus; the new value travels in the JSON body.
        /// </summary>
        public const string DO_API_CHANGE_STATUS_REQUEST = "/api/slot/0/io/do/{0}/doStatus";
        public const string RO_API_CHANGE_STATUS_REQUEST = "/api/slot/0/io/relay/{0}/relayStatus";

        public const string DO_API_CHANGE_MODE_REQUEST = "/api/slot/0/io/do/{0}/doMode";
        public const string RO_API_CHANGE_MODE_REQUEST = "/api/slot/0/io/relay/{0}/relayMode";

        /// <summary>
        /// Every CGI request, including a change, is sent as a GET with its parameters in the query
        /// string.
        /// </summary>
        public const string CGI_GET_PARAM = "/getParam.cgi?";
        public const string CGI_SET_PARAM = "/setParam.cgi?";
        /// <summary>
        /// {0} takes the channel index formatted as two digits, so channel 3 gives DIStatus_03=?;
        /// the change templates add the new value as {1}, for example DOStatus_02=1.
        /// </summary>
        public const string DI_CGI_STATUS_REQUEST = "DIStatus_{0}=?";
        public const string DO_CGI_STATUS_REQUEST = "DOStatus_{0}=?";
        public const string DO_CGI_CHANGE_STATUS_REQUEST = "DOStatus_{0}={1}";
        public const string DO_CGI_CHANGE_MODE_REQUEST = "DOMode_{0}={1}";


        /// <summary>
        /// Decides whether a pass that gets a response raises ConnectionEstablished; it is not
        /// reset by Start, so it carries over a Stop and restart.
        /// </summary>
        private bool _connected = false;
        Task task;
        private CancellationTokenSource cts;
        private HttpClient httpClient;
        private RestClient restClient;
        /// <summary>
        /// Pause in milliseconds after each completed polling pass; 1000 unless the constructor is
        /// given another value.
        /// </summary>
        private int _msToWait;

        private string ip;
        private string port;
        private int inputsCount;
        private int outputsCount;
        private MoxaCommunicationTypes MoxaCommunicationType;
        /// <summary>
        /// In Cgi mode the requests always use the DO parameters whatever this holds.
        /// </summary>
        public MoxaOutputTypes MoxaOutputType;

        public MoxaCommunicator(MoxaSettings settings, int millisecondsToWait = 1000)
        {
            this.ip = settings.IPAddress;
            this.port = settings.Port.ToString();
            this.inputsCount = settings.InputsCount;
            this.outputsCount = settings.OutputsCount;
            this.MoxaCommunicationType = settings.MoxaCommunicationType;
            this.MoxaOutputType = settings.MoxaOutputType;

            this.httpClient = new HttpClient();
            this.restClient = new RestClient(string.Format("http://{0}:{1}", settings.IPAddress, settings.Port));
            restClient.Timeout = 10000;
            _msToWait = millisecondsToWait;
        }

        /// <summary>
        /// Calling Start again replaces the token source and task without stopping the earlier
        /// loop. After Stop, Start resumes polling; the stopped loop ends on its own token.
        /// </summary>
        public void Start()
        {
            StopProcessing = false;
            cts = new CancellationTokenSource();
            CancellationToken token = cts.Token;
            // Start the monitoring Task object.
            task = Task.Factory.StartNew(() =>
            {
                // Built on the polling task before the loop and outside its try, so an unsupported
                // communication or output type throws here and ends the task instead of being
                // logged and retried.
                string diStatusRequest;
                string doStatusRequest;
                GenerateStatusRequests(out diStatusRequest, out doStatusRequest);

                int noResponseCount = 0;

                // The loop runs until StopProcessing is set or its own token is cancelled, so a
                // loop stopped before a new Start does not run on beside the new one.
                while (!StopProcessing && !token.IsCancellationRequested)
                {
                    try
                    {
                        // Each pass with neither response adds one, as does each caught exception.
                        // Because the check is at the top of a pass, three failing passes make the
                        // fourth raise ConnectionLost; the count then moves on to 4, 5 and so on,
                        // so the event fires once per streak until a response resets it to 0. It
                        // fires even if no connection was ever established.
                        if (noResponseCount == 3)
                        {
                            TriggerConnectionLost();
                        }

                        DiStatusResponse diStatusResponse = null;
                        OutputStatusResponse doStatusResponse = null;

                        // With inputsCount 0 no input request is made and diStatusResponse stays
                        // null.
                        if (inputsCount > 0)
                        {
                            string response;
                            switch (MoxaCommunicationType)
                            {
                                case MoxaCommunicationTypes.Api:
                                    // The body is parsed whatever the HTTP status; a parse failure
                                    // is logged and leaves diStatusResponse null, which counts
                                    // toward the no-response streak.
                                    response = GetInputOrOutputStatus_Rest(diStatusRequest);
                                    try
                                    {
                                        diStatusResponse = JsonConvert.DeserializeObject<DiStatusResponse>(response);
                                    }
                                    catch (Exception exJson)
                                    {
                                        Logger.LogException(this.GetType(), exJson, true);
                                    }
                                    break;
                                case MoxaCommunicationTypes.Cgi:
                                    // The query is built from inputsCount, e.g. three inputs give
                                    // /getParam.cgi?DIStatus_00=?&DIStatus_01=?&DIStatus_02=?. A
                                    // malformed reply row throws in the converter and lands in the
                                    // outer catch, so the output read is skipped for that pass.
                                    response = GetInputOrOutputStatus_Cgi(GetCgiStatusRequest(DI_CGI_STATUS_REQUEST, inputsCount));
                                    diStatusResponse = ConvertCgiInputResponse(response);
                                    break;
                                default:
                                    throw new ArgumentException("Invalid value for parameter", "MoxaCommunicationType");
                            }
                        }

                        if (outputsCount > 0)
                        {
                            doStatusResponse = GetOutputStatusResponse(doStatusRequest);
                        }

                        // A pass counts as failed only when both reads gave nothing; one answering
                        // side is enough to reset the count.
                        if (diStatusResponse == null && doStatusResponse == null)
                        {
                            noResponseCount++;
                        }
                        else
                        {
                            // True for the first response while _connected is false: the first
                            // after construction and the first after each ConnectionLost.
                            if (_connected == false)
                            {
                                TriggerConnectionEstablished();
                            }
                            noResponseCount = 0;
                        }

                        // Handlers run synchronously on the polling task's thread after the
                        // connection events, so slow handlers delay the next poll.
                        if (diStatusResponse != null)
                        {
                            TriggerInputStatusReceived(diStatusResponse);
                        }

                        if (doStatusResponse != null)
                        {
                            TriggerOutputStatusReceived(doStatusResponse);
                        }

                        System.Threading.Thread.Sleep(_msToWait);
                    }
                    catch (Exception ex)
                    {
                        // The sleep is skipped on this path, so after an exception the next pass
                        // starts at once.
                        noResponseCount++;
                        Logger.LogException(this.GetType(), ex, true);
                    }
                }
            }, token);
        }

        /// <summary>
        /// Api gives fixed resource paths; Cgi gives query strings covering every channel, e.g.
        /// outputsCount 2 gives /getParam.cgi?DOStatus_00=?&amp;DOStatus_01=?. Any other
        /// communication type, or in Api mode an output type other than Digital or Relay, throws
        /// ArgumentException.
        /// </summary>
        public void GenerateStatusRequests(out string inputStatusRequest, out string outputStatusRequest)
        {
            switch (MoxaCommunicationType)
            {
                case MoxaCommunicationTypes.Api:
                    inputStatusRequest = DI_API_STATUS_REQUEST;
                    switch (MoxaOutputType)
                    {
                        case MoxaOutputTypes.Digital:
                            outputStatusRequest = DO_API_STATUS_REQUEST;
                            break;
                        case MoxaOutputTypes.Relay:
                            outputStatusRequest = RO_API_STATUS_REQUEST;
                            break;
                        default:
                            throw new ArgumentException("Invalid value for parameter", "MoxaOutputType");
                    }      
                    break;
                case MoxaCommunicationTypes.Cgi:
                    inputStatusRequest = GetCgiStatusRequest(DI_CGI_STATUS_REQUEST, inputsCount);
                    outputStatusRequest = GetCgiStatusRequest(DO_CGI_STATUS_REQUEST, outputsCount);
                    break;

                default:
                    throw new ArgumentException("Invalid value for parameter", "MoxaCommunicationType");
            }
        }

        /// <summary>
        /// Returns null when the reply is empty or, in Api mode, cannot be parsed. In Cgi mode the
        /// query comes from outputsCount and the reply fills io.digitalOutput, also for relay
        /// devices.
        /// </summary>
        public OutputStatusResponse GetOutputStatusResponse(string outputStatusRequest)
        {
            OutputStatusResponse doStatusResponse = null;

            string response;

            switch (MoxaCommunicationType)
            {
                case MoxaCommunicationTypes.Api:
                    response = GetInputOrOutputStatus_Rest(outputStatusRequest);
                    try
                    {
                        doStatusResponse = JsonConvert.DeserializeObject<OutputStatusResponse>(response);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogException(this.GetType(), ex, true);
                    }
                    break;
                case MoxaCommunicationTypes.Cgi:
                    response = GetInputOrOutputStatus_Cgi(GetCgiStatusRequest(DO_CGI_STATUS_REQUEST, outputsCount));
                    doStatusResponse = ConvertCgiOutputResponse(response);
                    break;
                default:
                    throw new ArgumentException("Invalid value for parameter", "MoxaCommunicationType");
            }

            return doStatusResponse;
        }

        /// <summary>
        /// Sends one channel's new status on the caller's thread and returns the HTTP status under
        /// StatusCode (the HttpStatusCode name, e.g. OK) and the body under Content. A
        /// communication type that is neither Api nor Cgi sends nothing and returns an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> SetOutputStatus(int doIndex, int newStatus)
        {
            var response = new Dictionary<string, string>();
            IRestResponse restResponse = null;
            switch (MoxaCommunicationType)
            {
                case MoxaCommunicationTypes.Api:
                    string apiChangeStatusRequestTemplate;
                    OutputSetParametersRequest setDoRequest;
                    switch (MoxaOutputType)
                    {
                        case MoxaOutputTypes.Digital:
                            apiChangeStatusRequestTemplate = DO_API_CHANGE_STATUS_REQUEST;
                            setDoRequest = new OutputSetParametersRequest() { slot = 0, io = new IoRequest() { digitalOutputDictionary = new Dictionary<int, Do>() { { doIndex, new Do() { doStatus = newStatus } } } } };
                            break;
                        case MoxaOutputTypes.Relay:
                            apiChangeStatusRequestTemplate = RO_API_CHANGE_STATUS_REQUEST;
                            setDoRequest = new OutputSetParametersRequest() { slot = 0, io = new IoRequest() { relayOutputDictionary = new Dictionary<int, Relay>() { { doIndex, new Relay() { relayStatus = newStatus } } } } };
                            break;
                        default:
                            throw new ArgumentException("Invalid value for parameter", "MoxaOutputType");
                    }
                    // Members whose value is null are left out of the JSON; only the addressed
                    // channel, keyed by doIndex, is present.
                    string json = JsonConvert.SerializeObject(setDoRequest, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    restResponse = SetOutputParameter_Rest(string.Format(apiChangeStatusRequestTemplate, doIndex), json);
                    break;
                case MoxaCommunicationTypes.Cgi:
                    // CGI uses DOStatus regardless of MoxaOutputType; doIndex 2 and newStatus 1
                    // give /setParam.cgi?DOStatus_02=1.
                    restResponse = SetOutputParameter_Cgi(CGI_SET_PARAM + string.Format(DO_CGI_CHANGE_STATUS_REQUEST, doIndex.ToString("00"), newStatus));
                    break;
            }

            if (restResponse != null)
            {
                response.Add("StatusCode", restResponse.StatusCode.ToString());
                response.Add("Content", restResponse.Content);
            }

            return response;
        }

        /// <summary>
        /// Same flow and return shape as SetOutputStatus but sets the mode: doMode or relayMode in
        /// Api mode, DOMode_NN in Cgi mode, e.g. doIndex 0 and newMode 1 give
        /// /setParam.cgi?DOMode_00=1.
        /// </summary>
        public Dictionary<string, string> SetOutputMode(int doIndex, int newMode)
        {
            var response = new Dictionary<string, string>();
            IRestResponse restResponse = null;
            switch (MoxaCommunicationType)
            {
                case MoxaCommunicationTypes.Api:
                    string apiChangeModeRequestTemplate;
                    OutputSetParametersRequest setDoRequest;
                    switch (MoxaOutputType)
                    {
                        case MoxaOutputTypes.Digital:
                            apiChangeModeRequestTemplate = DO_API_CHANGE_MODE_REQUEST;
                            setDoRequest = new OutputSetParametersRequest() { slot = 0, io = new IoRequest() { digitalOutputDictionary = new Dictionary<int, Do>() { { doIndex, new Do() { doMode = newMode } } } } };
                            break;
                        case MoxaOutputTypes.Relay:
                            apiChangeModeRequestTemplate = RO_API_CHANGE_MODE_REQUEST;
                            setDoRequest = new OutputSetParametersRequest() { slot = 0, io = new IoRequest() { relayOutputDictionary = new Dictionary<int, Relay>() { { doIndex, new Relay() { relayMode = newMode } } } } };
                            break;
                        default:
                            throw new ArgumentException("Invalid value for parameter", "MoxaOutputType");
                    }
                    string json = JsonConvert.SerializeObject(setDoRequest, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                    restResponse = SetOutputParameter_Rest(string.Format(apiChangeModeRequestTemplate, doIndex), json);
                    break;
                case MoxaCommunicationTypes.Cgi:
                    restResponse = SetOutputParameter_Cgi(CGI_SET_PARAM + string.Format(DO_CGI_CHANGE_MODE_REQUEST, doIndex.ToString("00"), newMode));
                    break;
            }

            if (restResponse != null)
            {
                response.Add("StatusCode", restResponse.StatusCode.ToString());
                response.Add("Content", restResponse.Content);
            }

            return response;
        }

        /// <summary>
        /// Neither step waits for the task: the loop sees the flag or token at its next condition
        /// check, so a pass in progress, including its sleep, runs to the end.
        /// </summary>
        public void Stop()
        {
            StopProcessing = true;
            cts.Cancel();
        }

        #region GETs

        /// <summary>
        /// Returns the body as is, whatever the status code; making sense of it is left to the
        /// caller's JSON parsing.
        /// </summary>
        private string GetInputOrOutputStatus_Rest(string resource)
        {
            var restRequest = new RestRequest(resource, Method.GET);
            restRequest.AddHeader("Accept", "vdn.dac.v1");
            restRequest.AddHeader("Content-Type", "application/json");

            IRestResponse response = restClient.Execute(restRequest);
            return response.Content;
        }

        /// <summary>
        /// The query string is part of resource; no headers are added.
        /// </summary>
        private string GetInputOrOutputStatus_Cgi(string resource)
        {
            var restRequest = new RestRequest(resource, Method.GET);
            IRestResponse response = restClient.Execute(restRequest);
            return response.Content;
        }
        #endregion

        #region POSTs

        /// <summary>
        /// Posts json as the request body; the caller has already formatted the channel index into
        /// resource.
        /// </summary>
        private IRestResponse SetOutputParameter_Rest(string resource, string json)
        {
            var restRequest = new RestRequest(resource, Method.POST);
            restRequest.AddHeader("Accept", "vdn.dac.v1");
            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddParameter("application/json", json, ParameterType.RequestBody);
            return restClient.Execute(restRequest);
        }

        /// <summary>
        /// The change is carried in the query string, so a GET is enough; the whole response goes
        /// back to the caller.
        /// </summary>
        private IRestResponse SetOutputParameter_Cgi(string resource)
        {
            var restRequest = new RestRequest(resource, Method.GET);
            return restClient.Execute(restRequest);
        }
        #endregion

        /// <summary>
        /// Joins one parameter per channel with &amp;, indices from 00 up to channelCount - 1, e.g.
        /// channelCount 2 with DI_CGI_STATUS_REQUEST gives
        /// /getParam.cgi?DIStatus_00=?&amp;DIStatus_01=?. With channelCount 0 or less only the
        /// /getParam.cgi? prefix is returned.
        /// </summary>
        public string GetCgiStatusRequest(string statusRequest, int channelCount)
        {
            StringBuilder sbStatusRequest = new StringBuilder();
            sbStatusRequest.Append(CGI_GET_PARAM);
            for (int i = 0; i < channelCount; i++)
            {
                sbStatusRequest.AppendFormat(statusRequest, i.ToString("00"));
                if (i < channelCount - 1)
                {
                    sbStatusRequest.Append("&");
                }
            }
            return sbStatusRequest.ToString();
        }

        /// <summary>
        /// A null, empty or whitespace reply returns null, so a silent device counts as no
        /// response. Rows are split on &lt;br&gt; and blank rows dropped.
        /// </summary>
        public DiStatusResponse ConvertCgiInputResponse(string cgiResponse)
        {
            if (string.IsNullOrWhiteSpace(cgiResponse))
            {
                return null;
            }

            DiStatusResponse diStatus = new DiStatusResponse() { slot = 0, io = new Io() { digitalInput = new List<Di>() } };

            string[] rows = cgiResponse.Split(new string[] { "<br>" }, StringSplitOptions.None).Where(e => !string.IsNullOrWhiteSpace(e)).ToArray();

            foreach (var row in rows)
            {
                // The index is read from characters 9 and 10 and the status from character 12, so
                // the row DIStatus_03=1 gives index 3 and status 1. A shorter or non-numeric row
                // throws, and the mode is always 0.
                diStatus.io.digitalInput.Add(new Di() { diIndex = int.Parse(row.Substring(9, 2)), diStatus = int.Parse(row.Substring(12, 1)), diMode = 0 });
            }
            return diStatus;
        }

        public OutputStatusResponse ConvertCgiOutputResponse(string cgiResponse)
        {
            if (string.IsNullOrWhiteSpace(cgiResponse))
            {
                return null;
            }

            OutputStatusResponse doStatusResponse = new OutputStatusResponse() { slot = 0, io = new Io() { digitalOutput = new List<Do>() } };

            string[] rows = cgiResponse.Split(new string[] { "<br>" }, StringSplitOptions.None).Where(e => !string.IsNullOrWhiteSpace(e)).ToArray();

            foreach (var row in rows)
            {
                // Same fixed positions as for inputs: DOStatus_01=0 gives index 1 and status 0.
                doStatusResponse.io.digitalOutput.Add(new Do() { doIndex = int.Parse(row.Substring(9, 2)), doStatus = int.Parse(row.Substring(12, 1)), doMode = 0 });
            }
            return doStatusResponse;
        }

        public event EventHandler<CustomEventArgs> EventTriggered;
        private void TriggerEventFromString(string strResponse)
        {
            if (EventTriggered != null)
            {
                EventTriggered(this, new CustomEventArgs() { rawContent = strResponse });
            }
        }

        public class CustomEventArgs : EventArgs
        {
            public string rawContent;
        }

        public event EventHandler<CustomEventArgsForInputs> InputStatusReceived;
        private void TriggerInputStatusReceived(DiStatusResponse response)
        {
            if (InputStatusReceived != null)
            {
                InputStatusReceived(this, new CustomEventArgsForInputs() { responseData = response });
            }
        }

        public event EventHandler<CustomEventArgsForOutputs> OutputStatusReceived;
        private void TriggerOutputStatusReceived(OutputStatusResponse response)
        {
            if (OutputStatusReceived != null)
            {
                OutputStatusReceived(this, new CustomEventArgsForOutputs() { responseData = response });
            }
        }


        public class CustomEventArgsForInputs : EventArgs
        {
            public DiStatusResponse responseData;
        }

        public class CustomEventArgsForOutputs : EventArgs
        {
            public OutputStatusResponse responseData;
        }

        public event EventHandler ConnectionEstablished;
        /// <summary>
        /// Sets _connected before raising, so later answering passes do not raise the event again
        /// until ConnectionLost clears it.
        /// </summary>
        private void TriggerConnectionEstablished()
        {
            _connected = true;
            if (ConnectionEstablished != null)
            {
                ConnectionEstablished(this, new EventArgs());
            }
        }

        public event EventHandler ConnectionLost;
        /// <summary>
        /// Clearing _connected makes the next answering pass raise ConnectionEstablished again.
        /// </summary>
        private void TriggerConnectionLost()
        {
            _connected = false;
            if (ConnectionLost != null)
            {
                ConnectionLost(this, new EventArgs());
            }
        }

        /// <summary>
        /// Read by the polling loop without synchronisation, set by Stop and cleared by Start.
        /// </summary>
        public bool StopProcessing { get; set; }
    }
}
