using System.Collections.Generic;
using System.Linq;

namespace TORDABEX.MoxaIO.Configuration
{
    /// <summary>
    /// The descriptor of one module model; Get hands out the one for each MoxaModelCodes member.
    /// </summary>
    public class MoxaModel : IMoxaModel
    {
        private static readonly Dictionary<MoxaModelCodes, MoxaModel> models = new[]
        {
            new MoxaModel(MoxaModelCodes.E1210, "ioLogik E1210, 16 digital inputs", 16, 0, MoxaCommunicationTypes.Api, MoxaOutputTypes.Digital),
            new MoxaModel(MoxaModelCodes.E1211, "ioLogik E1211, 16 digital outputs", 0, 16, MoxaCommunicationTypes.Api, MoxaOutputTypes.Digital),
            new MoxaModel(MoxaModelCodes.E1214, "ioLogik E1214, 6 digital inputs and 6 relays", 6, 6, MoxaCommunicationTypes.Api, MoxaOutputTypes.Relay),
            new MoxaModel(MoxaModelCodes.E2210, "ioLogik E2210, 12 digital inputs and 8 digital outputs", 12, 8, MoxaCommunicationTypes.Cgi, MoxaOutputTypes.Digital)
        }.ToDictionary(model => model.ModelCode);

        private MoxaModel(MoxaModelCodes modelCode, string description, int inputsCount, int outputsCount, MoxaCommunicationTypes communicationType, MoxaOutputTypes outputType)
        {
            ModelCode = modelCode;
            Description = description;
            InputsCount = inputsCount;
            OutputsCount = outputsCount;
            MoxaCommunicationType = communicationType;
            MoxaOutputType = outputType;
        }

        /// <summary>
        /// The descriptor of the given model.
        /// </summary>
        public static IMoxaModel Get(MoxaModelCodes modelCode)
        {
            return models[modelCode];
        }

        public int InputsCount { get; }
        public int OutputsCount { get; }
        public MoxaModelCodes ModelCode { get; }
        public string Description { get; }
        public MoxaCommunicationTypes MoxaCommunicationType { get; }
        public MoxaOutputTypes MoxaOutputType { get; }

        /// <summary>
        /// Names the inputs by their index, e.g. "DI-00".
        /// </summary>
        public List<string> GetInputs()
        {
            return Enumerable.Range(0, InputsCount).Select(i => "DI-" + i.ToString("00")).ToList();
        }

        /// <summary>
        /// Names the outputs by their index, e.g. "DO-00", or "RELAY-00" on a relay module.
        /// </summary>
        public List<string> GetOutputs()
        {
            string prefix = MoxaOutputType == MoxaOutputTypes.Relay ? "RELAY-" : "DO-";
            return Enumerable.Range(0, OutputsCount).Select(i => prefix + i.ToString("00")).ToList();
        }
    }
}
