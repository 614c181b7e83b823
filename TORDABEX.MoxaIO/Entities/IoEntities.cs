using System.Collections.Generic;
using Newtonsoft.Json;

namespace TORDABEX.MoxaIO.Entities
{
    /// <summary>
    /// The module's answer to an input status request, e.g.
    /// {"slot":0,"io":{"di":[{"diIndex":0,"diMode":0,"diStatus":1}]}}.
    /// </summary>
    public class DiStatusResponse
    {
        public int slot { get; set; }
        public Io io { get; set; }
    }

    /// <summary>
    /// The module's answer to an output status request; digital outputs come under "do", relays
    /// under "relay".
    /// </summary>
    public class OutputStatusResponse
    {
        public int slot { get; set; }
        public Io io { get; set; }
    }

    /// <summary>
    /// The channels of one slot, by kind.
    /// </summary>
    public class Io
    {
        [JsonProperty("di")]
        public List<Di> digitalInput { get; set; }

        [JsonProperty("do")]
        public List<Do> digitalOutput { get; set; }

        [JsonProperty("relay")]
        public List<Relay> relayOutput { get; set; }
    }

    /// <summary>
    /// One digital input.
    /// </summary>
    public class Di
    {
        public int diIndex { get; set; }
        public int diMode { get; set; }
        public int diStatus { get; set; }
    }

    /// <summary>
    /// One digital output. The fields are nullable so that a write carries only the one it sets.
    /// </summary>
    public class Do
    {
        public int? doIndex { get; set; }
        public int? doMode { get; set; }
        public int? doStatus { get; set; }
    }

    /// <summary>
    /// One relay output. The fields are nullable so that a write carries only the one it sets.
    /// </summary>
    public class Relay
    {
        public int? relayIndex { get; set; }
        public int? relayMode { get; set; }
        public int? relayStatus { get; set; }
    }

    /// <summary>
    /// The body of an output write, e.g. {"slot":0,"io":{"do":{"2":{"doStatus":1}}}}.
    /// </summary>
    public class OutputSetParametersRequest
    {
        public int slot { get; set; }
        public IoRequest io { get; set; }
    }

    /// <summary>
    /// The outputs written, by index; only one of the two is set.
    /// </summary>
    public class IoRequest
    {
        [JsonProperty("do")]
        public Dictionary<int, Do> digitalOutputDictionary { get; set; }

        [JsonProperty("relay")]
        public Dictionary<int, Relay> relayOutputDictionary { get; set; }
    }
}
