using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VideoOS.Platform;
using MoxaIOMonitor.Properties;
using TORDABEX.MoxaIO.Configuration;
using TORDABEX.MoxaIO.Definitions;

namespace MoxaIOMonitor.Admin.ItemsManagement
{
    /// <summary>
    /// Saves an I/O box in the background: the box, then one input or output item per channel of its
    /// model in place of the ones it had. Each step is shown in the user control's save dialog.
    /// </summary>
    public class MoxaIODeviceItemSaver
    {
        private readonly Item item;

        private readonly IODeviceUserControl userControl;

        /// <summary>
        /// The thread that started the save, the one that shows the dialog.
        /// </summary>
        private SynchronizationContext uiContext;

        private volatile bool cancelled;

        /// <param name="item">The box, with its settings written by IODeviceUserControl.UpdateItem.</param>
        /// <param name="affectedMqttClient">MQTT clients the change affects; an I/O box has none.</param>
        /// <param name="missingSerialport">Serial ports the box lacks; an I/O box has none.</param>
        /// <param name="userControl">The control whose dialog shows the progress.</param>
        public MoxaIODeviceItemSaver(Item item, IEnumerable<string> affectedMqttClient, IEnumerable<string> missingSerialport, IODeviceUserControl userControl)
        {
            this.item = item;
            this.userControl = userControl;
        }

        #region Public properties

        /// <summary>
        /// True only when every step of the save has run.
        /// </summary>
        public bool FinishedOk { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Starts the save in the background.
        /// </summary>
        public void Run()
        {
            uiContext = new WindowsFormsSynchronizationContext();
            Task.Run(() => Save());
        }

        /// <summary>
        /// Stops the save before its next step.
        /// </summary>
        public void Cancel()
        {
            cancelled = true;
        }

        #endregion

        #region Private Methods

        private void Save()
        {
            try
            {
                IMoxaModel model = MoxaModel.Get((MoxaModelCodes)Enum.Parse(typeof(MoxaModelCodes), item.Properties[MoxaIOSettingsKey.ModelCode.ToString()]));
                var steps = new List<Tuple<string, Action>>
                {
                    Tuple.Create<string, Action>(string.Format(UIMessagesAndLabels.Admin_Save_Box, item.Name),
                        () => Configuration.Instance.SaveItemConfiguration(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, item)),
                    Tuple.Create<string, Action>(UIMessagesAndLabels.Admin_Save_RemoveChannels, RemoveChannels)
                };
                steps.AddRange(model.GetInputs().Select((name, index) => ChannelStep(MoxaIOMonitorDefinition.MoxaIOMonitorInputKind, name, index)));
                steps.AddRange(model.GetOutputs().Select((name, index) => ChannelStep(MoxaIOMonitorDefinition.MoxaIOMonitorOutputKind, name, index)));

                int done = 0;
                for (; done < steps.Count && !cancelled; done++)
                {
                    Report(done * 100 / steps.Count, steps[done].Item1);
                    steps[done].Item2();
                }
                FinishedOk = done == steps.Count;
                if (FinishedOk)
                    Report(100, UIMessagesAndLabels.Admin_Save_Finished);
            }
            finally
            {
                Post(userControl.ShowSaveProgressEnd);
            }
        }

        private void RemoveChannels()
        {
            foreach (Item channel in new IODeviceItem(item).GetChildren())
            {
                Configuration.Instance.DeleteItemConfiguration(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, channel);
            }
        }

        /// <summary>
        /// The step that saves one input or output of the box, with its channel index.
        /// </summary>
        private Tuple<string, Action> ChannelStep(Guid kind, string name, int index)
        {
            return Tuple.Create<string, Action>(string.Format(UIMessagesAndLabels.Admin_Save_Channel, name), () =>
            {
                var channel = new Item(new FQID { ObjectId = Guid.NewGuid(), ParentId = item.FQID.ObjectId, Kind = kind }, name);
                channel.Properties[MoxaIOSettingsKey.InputOutputId.ToString()] = index.ToString();
                Configuration.Instance.SaveItemConfiguration(MoxaIOMonitorDefinition.MoxaIOMonitorPluginId, channel);
            });
        }

        private void Report(int percentage, string message)
        {
            var state = new MoxaIODeviceItemSaverState { Percentage = percentage, Message = message };
            Post(() => userControl.ShowSaveProgress(state));
        }

        private void Post(Action action)
        {
            uiContext.Post(_ => action(), null);
        }

        #endregion
    }
}
