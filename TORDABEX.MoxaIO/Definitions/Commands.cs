using TORDABEX.Common;

namespace TORDABEX.MoxaIO.Definitions
{
    /// <summary>
    /// The DisplayName strings are the labels users see; the member names identify the commands.
    /// </summary>
    public enum Commands
    {
        /// <summary>
        /// Is used to trigger a moxa output activation.
        /// </summary>
        [Category("MOXA")]
        [DisplayName("Supervisor - Activate Moxa DO")]
        ActivateMoxaDO,
        /// <summary>
        /// Is used to trigger a moxa output deactivation.
        /// </summary>
        [Category("MOXA")]
        [DisplayName("Supervisor - Deactivate Moxa DO")]
        DeactivateMoxaDO
    }
}
