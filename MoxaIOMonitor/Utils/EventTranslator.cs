using System.Reflection;
using TORDABEX.Common;
using TORDABEX.MoxaIO.Definitions;

namespace TORDABEX.MoxaIO.Utils
{
    /// <summary>
    /// The names users see for the events.
    /// </summary>
    public static class EventTranslator
    {
        /// <summary>
        /// The event's DisplayName.
        /// </summary>
        public static string GetEventName(MoxaEvents moxaEvent)
        {
            return typeof(MoxaEvents).GetField(moxaEvent.ToString()).GetCustomAttribute<DisplayNameAttribute>().DisplayName;
        }
    }
}
