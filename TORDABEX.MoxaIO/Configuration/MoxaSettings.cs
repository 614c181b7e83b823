namespace TORDABEX.MoxaIO.Configuration
{
    /// <summary>
    /// Where one I/O module is reached and what it offers, as the communicator reads it.
    /// </summary>
    public class MoxaSettings
    {
        public string IPAddress { get; set; }
        public int Port { get; set; }
        public int InputsCount { get; set; }
        public int OutputsCount { get; set; }
        public MoxaCommunicationTypes MoxaCommunicationType { get; set; }
        public MoxaOutputTypes MoxaOutputType { get; set; }
    }
}
