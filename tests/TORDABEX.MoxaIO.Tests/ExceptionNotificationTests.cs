/*
 * Checks how ExceptionNotification splits "Exception:NAME:DESCRIPTION" text and refuses text with
 * any other prefix.
 */
using System;
using TORDABEX.MoxaIO.Common.Entities;
using Xunit;

namespace TORDABEX.MoxaIO.Tests
{
    public class ExceptionNotificationTests
    {
        [Fact]
        public void ParsesNameAndDescriptionWithItsColons()
        {
            // Only the first two colons split: "Timeout" becomes the name and "No reply: retry"
            // keeps its colon as the description, while the absent values part leaves ValuesStr
            // empty.
            var notification = new ExceptionNotification("Exception:Timeout:No reply: retry");
            Assert.Equal("Timeout", notification.Name);
            Assert.Equal("No reply: retry", notification.Description);
            Assert.Equal("", notification.ValuesStr);
        }

        [Fact]
        public void RefusesTextNotStartingWithException()
        {
            Assert.Throws<ArgumentException>(() => new ExceptionNotification("Event:Timeout:No reply"));
        }
    }
}
