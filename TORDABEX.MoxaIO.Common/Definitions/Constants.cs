namespace TORDABEX.MoxaIO.Common.Definitions
{
    /// <summary>
    /// Holds only nested classes of const strings; constants are copied into calling assemblies at
    /// compile time, so changing a value needs those assemblies rebuilt.
    /// </summary>
    public class Constants
    {
        #region 'Nested Types'

        /// <summary>
        /// Identifiers (strings) that can be received in the beginning of MQCP data strings.
        /// The values here are assigned to the MQCP inbound queue.
        /// </summary>
        public class MessageIdentifiers
        {
            /// <summary>
            /// Identifier for a received exception message.
            /// </summary>
            public const string ExceptionLiteral = "Exception";

            /// <summary>
            /// Identifier for a received response message.
            /// </summary>
            public const string ResponseLiteral = "Response";

            /// <summary>
            /// Identifier for a received state message.
            /// </summary>
            public const string StateEventLiteral = "State";

            /// <summary>
            /// Identifier for a received event message.
            /// </summary>
            public const string EventLiteral = "Event";
        }

        /// <summary>
        /// Constants for the client message data fields.
        /// </summary>
        public class ClientMessageDataFields
        {
            /// <summary>
            /// Field name in 'clientMessageData' specifying the client message type.
            /// </summary>
            public const string MessageType = "ClientMessageType";

            /// <summary>
            /// Field name in 'clientMessageData' giving a message string for information.
            /// </summary>
            public const string MessageText = "ClientMessageText";

            /// <summary>
            /// Field name in 'clientMessageData' specifying the Windows SID of the user on the client side.
            /// </summary>
            public const string UserSID = "ClientMessageUserSID";
        }

        #endregion
    }
}
