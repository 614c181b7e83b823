/*
 * Checks how MoxaCommunicator builds CGI status queries and parses "NAME_NN=value<br>" replies.
 */
using TORDABEX.MoxaIO.Communication;
using TORDABEX.MoxaIO.Configuration;
using Xunit;

namespace TORDABEX.MoxaIO.Tests
{
    public class MoxaCommunicatorCgiTests
    {
        private readonly MoxaCommunicator communicator = new MoxaCommunicator(new MoxaSettings
        {
            IPAddress = "127.0.0.1", Port = 80, InputsCount = 12, OutputsCount = 8, MoxaCommunicationType = MoxaCommunicationTypes.Cgi
        });

        [Fact]
        public void StatusRequestNamesEachChannel()
        {
            // Channel indexes are zero-padded to two digits and joined by "&", and a count of zero
            // leaves only the path and "?".
            Assert.Equal("/getParam.cgi?DIStatus_00=?&DIStatus_01=?", communicator.GetCgiStatusRequest(MoxaCommunicator.DI_CGI_STATUS_REQUEST, 2));
            Assert.Equal("/getParam.cgi?", communicator.GetCgiStatusRequest(MoxaCommunicator.DO_CGI_STATUS_REQUEST, 0));
        }

        [Fact]
        public void ConvertsRowsIntoChannelStatuses()
        {
            // Each row's numeric suffix becomes the channel index, so channels 0 and 11 are kept
            // as named rather than numbered by position.
            var inputs = communicator.ConvertCgiInputResponse("DIStatus_00=1<br>DIStatus_11=0<br>");
            Assert.Equal(new[] { 0, 11 }, inputs.io.digitalInput.ConvertAll(d => d.diIndex));
            Assert.Equal(new[] { 1, 0 }, inputs.io.digitalInput.ConvertAll(d => d.diStatus));

            var outputs = communicator.ConvertCgiOutputResponse("DOStatus_03=1<br>");
            Assert.Equal(3, outputs.io.digitalOutput[0].doIndex);
            Assert.Equal(1, outputs.io.digitalOutput[0].doStatus);

            // Empty or blank text gives null instead of an empty list.
            Assert.Null(communicator.ConvertCgiInputResponse(""));
            Assert.Null(communicator.ConvertCgiOutputResponse(" "));
        }
    }
}
