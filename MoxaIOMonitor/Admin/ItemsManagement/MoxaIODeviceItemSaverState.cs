namespace MoxaIOMonitor.Admin.ItemsManagement
{
    /// <summary>
    /// One step of a save, as the save dialog shows it.
    /// </summary>
    public class MoxaIODeviceItemSaverState
    {
        /// <summary>
        /// How much of the save was done before this step, from 0 to 100.
        /// </summary>
        public int Percentage { get; set; }

        public string Message { get; set; }
    }
}
