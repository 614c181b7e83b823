using System;

namespace TORDABEX.MoxaIO.Common.Entities
{
    /// <summary>
    /// Plain holder for one configured action. Every property has a public setter, so values given
    /// to the constructor may be replaced later and nothing here keeps them consistent.
    /// </summary>
    public class ActionData
    {
        /// <summary>
        /// Constructor initializing the action's data.
        /// IMPORTANT: The given parameters are NOT checked; if necessary, that check has to be done
        ///            by the given caller.
        /// </summary>
        /// <param name="actionId">The ID of the action.</param>
        /// <param name="name">The name of the action.</param>
        /// <param name="kind">The fixed type of the action as defined in 'AlarmkitActionKinds'.</param>
        /// <param name="command">The command for executing the DynAlarm action.</param>
        public ActionData(Guid actionId, string name, Guid kind, string command)
        {
            // Values are stored exactly as given; a null name or command, or an empty Guid, is
            // kept unchanged.
            this.ActionId = actionId;
            this.ActionName = name;
            this.Kind = kind;
            this.Command = command;
        }

        /// <summary>
        /// The ID of the action.
        /// </summary>
        public Guid ActionId
        {
            get;
            set;
        }

        /// <summary>
        /// The name of the action.
        /// </summary>
        public string ActionName
        {
            get;
            set;
        }

        /// <summary>
        /// The fixed type of the action as defined in 'AlarmkitActionKinds'.
        /// </summary>
        public Guid Kind
        {
            get;
            set;
        }

        /// <summary>
        /// The command for executing the action.
        /// </summary>
        public string Command
        {
            get;
            set;
        }
    }
}
