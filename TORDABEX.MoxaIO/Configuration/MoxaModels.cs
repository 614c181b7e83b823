using System.Collections.Generic;
using System.ComponentModel;

namespace TORDABEX.MoxaIO.Configuration
{
    /// <summary>
    /// Enumeration containing the available model codes.
    /// </summary>
    public enum MoxaModelCodes
    {
        /// <summary>
        /// Each code names a module model described by an IMoxaModel.
        /// </summary>
        E1210,
        E1211,
        E1214,
        E2210
    }

    /// <summary>
    /// Enumeration for the supported moxa communication types, either Api or CGI.
    /// </summary>
    public enum MoxaCommunicationTypes
    {
        Api,
        Cgi
    }

    /// <summary>
    /// Enumeration for the supported moxa output types either digital or relay.
    /// </summary>
    public enum MoxaOutputTypes
    {
        Digital,
        Relay
    }

    /// <summary>
    /// Interface representing all moxa model descriptors.
    /// </summary>
    public interface IMoxaModel
    {
        int InputsCount { get; }
        int OutputsCount { get; }
        MoxaModelCodes ModelCode { get; }
        string Description { get; }
        MoxaCommunicationTypes MoxaCommunicationType { get; }
        MoxaOutputTypes MoxaOutputType { get; }
        List<string> GetInputs();
        List<string> GetOutputs();
    }
}
