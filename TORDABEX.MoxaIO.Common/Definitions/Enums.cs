namespace TORDABEX.MoxaIO.Common.Definitions
{
    /// <summary>
    /// DynAlarm MQCP error/exception codes for the ON/OFF command.
    /// </summary>
    public enum ChangeStatusResponseCodes
    {
        /// <summary>
        /// Code for a wrong mode.
        /// </summary>
        InvalidMode = 300
    };

    /// <summary>
    /// The message types as can be handed over with the client messages.
    /// </summary>
    public enum ClientMessageTypes
    {
        /// <summary>
        /// No specific client message type has been specified.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Client message is an 'Ok' message.
        /// </summary>
        Ok = 1,

        /// <summary>
        /// Client message is a 'not ok' message.
        /// </summary>
        NotOk = 2,

        /// <summary>
        /// Client message is an exception.
        /// </summary>
        Exception = 3
    }

    /// <summary>
    /// Object kinds that are used in the Moxa IO monitor.
    /// </summary>
    public enum MoxaIOItemTypes
    {
        /// <summary>
        /// Output device class.
        /// </summary>
        Output
    }

    /// <summary>
    /// Command for the output device.
    /// </summary>
    public enum OutputCommands
    {
        /// <summary>
        /// ON command.
        /// </summary>
        ACTIVATE,

        /// <summary>
        /// OFF command.
        /// </summary>
        DEACTIVATE,

        /// <summary>
        /// ON command with timeout.
        /// </summary>
        ACTIVATE_TEMP
    }
}
