/*
 * Checks the MICR parsers, symbol normalisation, truncation eligibility and USB notification
 * registration directly, with no scanner involved.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Vision.CheckImaging.Interface;
using Vision.CheckImaging.Interface.MICR;
using Xunit;

namespace Tests
{
    public class InterfaceTests
    {
        /// <summary>
        /// Windows API call used only to probe whether a notification handle is still registered.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        [Fact]
        public void MicrLineGivesItsFields()
        {
            var info = new MICRInfo(":111000025: 123456789< 1001");
            Assert.Equal("111000025", info.RoutingNumber);
            Assert.Equal("123456789", info.AccountNumber);
            Assert.Equal("1001", info.CheckNumber);
            Assert.Equal("123456789", info.OnUs);
            Assert.Equal(string.Empty, info.AusOnUs);
        }

        [Fact]
        public void AuxOnUsBecomesTheCheckNumber()
        {
            // A leading field between '<' marks is the aux on-us. With no trailing number after
            // the account, it also serves as the check number.
            var info = new MICRInfo("<004512< :111000025: 123456789<");
            Assert.Equal("004512", info.AusOnUs);
            Assert.Equal("004512", info.CheckNumber);
            Assert.Equal("123456789", info.AccountNumber);
            Assert.Equal("111000025", info.RoutingNumber);
        }

        [Fact]
        public void AmountFieldStaysOutOfTheCheckNumber()
        {
            var map = new MICRMap(":111000025: 123456789< 1001 ;0000012500;");
            Assert.Equal("0000012500", map.Amount);
            Assert.Equal("1001", map.SerialNumber);
            Assert.Equal("123456789", map.AccountNumber);
            // Without the opening ';' the amount is still recognised and kept out of the serial
            // number.
            map = new MICRMap(":111000025: 123456789< 1001 0000012500;");
            Assert.Equal(new[] { "0000012500", "1001", "123456789" }, new[] { map.Amount, map.SerialNumber, map.AccountNumber });
        }

        [Fact]
        public void MissingFieldsStayEmptyAndBlankLinesThrow()
        {
            // A line with no routing field sets ParseException instead of throwing and leaves
            // RoutingTransit empty, whereas MICRInfo throws on a blank line.
            var map = new MICRMap("123456789<");
            Assert.NotNull(map.ParseException);
            Assert.Equal(string.Empty, map.RoutingTransit);
            Assert.Throws<InvalidOperationException>(() => new MICRInfo("  "));
        }

        [Fact]
        public void NormalizeRewritesDeviceSymbols()
        {
            // Here T becomes ':' and O becomes '<'.
            Assert.Equal(":111000025: 123456789< 1001", MICRNormalize.Normalize("T111000025T 123456789O 1001", "A", "D", "O", "T"));
        }

        [Theory]
        [InlineData("6.0 x 2.75", ":111000025: 123456789< 1001", true)]
        [InlineData("7.0 x 3.0", ":111000025: 123456789< 1001", false)]
        [InlineData("6.0 x 2.75", "1001 :111000025: 123456789<", false)]
        [InlineData(null, ":111000025: 123456789< 1001", false)]
        [InlineData("6.0 x 2.75", null, false)]
        public void TruncationEligibilityFollowsWidthAndLeadingTransit(string dimensions, string micr, bool eligible)
        {
            // Eligible only with dimensions 6.0 x 2.75 and a line that starts with the transit
            // field; a null on either side gives false.
            var result = new CheckScanResult { CheckDimensions = dimensions, MICRLine = micr };
            Assert.Equal(eligible, result.IsEligibleForACHTruncation);
        }

        [Fact]
        public void UsbNotificationRegistersAndUnregistersAFormsWindow()
        {
            using (var form = new Form())
            {
                // The registration handle lives in a private static field, read here by
                // reflection.
                var notificationHandle = typeof(UsbNotification).GetField("_notificationHandle", BindingFlags.NonPublic | BindingFlags.Static);
                UsbNotification.RegisterForUsbDeviceNotification(form.Handle);
                var registration = (IntPtr)notificationHandle.GetValue(null);
                Assert.NotEqual(IntPtr.Zero, registration);
                UsbNotification.UnregisterForUsbDeviceNotification();
                // Unregistering the same handle again fails, which proves
                // UnregisterForUsbDeviceNotification released it.
                Assert.False(UnregisterDeviceNotification(registration));
            }
        }
    }
}
