/*
 * Enumerations shared by the I/O code: the kinds of source, the keys that name an item's settings,
 * and the events a source reports, each event tagged with a category and display name from
 * TORDABEX.Common.
 */
using TORDABEX.Common;

namespace TORDABEX.MoxaIO.Definitions
{
    /// <summary>
    /// Enumeration for the kinds of moxa source.
    /// </summary>
    public enum SourceTypes
    {
        Device,
        Input,
        Output
    }


    /// <summary>
    /// Enumeration for the settings keys of a moxa item.
    /// </summary>
    public enum MoxaIOSettingsKey
    {
        Name,
        Enabled,
        DeviceId,
        IPAddress,
        Port,
        UserName,
        Password,
        ModelCode,
        InputOutputId,
        Description,
        PollInterval,
        TestConfig,
        ActiveOutputTempInteval
    }

    /// <summary>
    /// Enumeration for the events of a moxa source.
    /// </summary>
    public enum MoxaEvents
    {
        /// <summary>
        /// Values are explicit, 1 to 8, so each number stays the same if members are reordered;
        /// none is 0, so default(MoxaEvents) matches no member.
        /// </summary>
        [Category("Device status change")]
        [DisplayName("Supervisor - Device Connected")]
        DeviceConnected = 1,

        [Category("Device status change")]
        [DisplayName("Supervisor - Device Disconnected")]
        DeviceDisconnected = 2,

        [Category("Input status change")]
        [DisplayName("Supervisor - Input Activated")]
        InputActivated = 3,

        [Category("Input status change")]
        [DisplayName("Supervisor - Input Deactivated")]
        InputDeactivated = 4,

        [Category("Output status change")]
        [DisplayName("Supervisor - Output Activated")]
        OutputActivated = 5,

        [Category("Output status change")]
        [DisplayName("Supervisor - Output Deactivated")]
        OutputDeactivated = 6,

        [Category("Test Output status change")]
        [DisplayName("Supervisor - Test Output Result OK")]
        OutputTestOK = 7,

        [Category("Test Output status change")]
        [DisplayName("Supervisor - Test Output Result Failed")]
        OutputTestFailed = 8
    }
}
