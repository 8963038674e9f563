/*
 * UPnP discovery through the UPnP module's commands, as the Project Explorer calls them: the
 * search (UPNP_SEARCH_ADDRESSES = 127.0.0.2 and 127.0.0.3) finds stand-in indicators
 * (bin/stubs/Indicator.exe) that the tests start and stop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Plugin.Common;
using Plugin.Common.Interfaces;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The "Host" collection makes xUnit run these tests one at a time with the HostFixture the
    /// constructor receives, so no two of these searches overlap.
    /// </summary>
    [Collection("Host")]
    public class UPnPTests : IDisposable
    {
        /// <summary>
        /// Each Execute call names a UPnP command and gives the argument and result types as type
        /// arguments.
        /// </summary>
        private readonly ICommandDispatcher upnp;
        /// <summary>
        /// Every indicator a test started, kept so Dispose can end them even after a failed
        /// assertion.
        /// </summary>
        private readonly List<Process> indicators = new List<Process>();

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test: any running
        /// search is stopped and the addresses are set before the test's own StartSearch.
        /// </summary>
        public UPnPTests(HostFixture host)
        {
            upnp = host.Commands("UPnP");
            host.StopUPnPSearch();
            Environment.SetEnvironmentVariable("UPNP_SEARCH_ADDRESSES", "127.0.0.2,127.0.0.3");
        }

        public void Dispose()
        {
            // The search is stopped before the indicators; ones a test already stopped itself are
            // still in the list and get StopIndicator a second time.
            upnp.Execute<bool>("UPnP.StopSearch");
            indicators.ForEach(HostFixture.StopIndicator);
        }

        private Process Start(string address, string arguments)
        {
            Process indicator = HostFixture.StartIndicator(address, arguments);
            indicators.Add(indicator);
            return indicator;
        }

        private void StartSearch()
        {
            // Only these two model names are searched for; a false answer fails the test here.
            Assert.True(upnp.Execute<List<string>, bool>("UPnP.StartSearch", new List<string> { "PR5900", "PR5500" }));
        }

        private static void WaitUntil(Func<bool> condition)
        {
            // All waits in these tests go through HostFixture.WaitUntil with the same second
            // argument, 10.
            HostFixture.WaitUntil(condition, 10);
        }

        private List<Device> WaitForDevices(int count)
        {
            List<Device> devices = null;
            // The assignment inside the condition keeps the last list read, so once the count
            // matched, that same list is returned.
            WaitUntil(() => (devices = upnp.Execute<List<Device>>("UPnP.GetUPnPDevices")).Count == count);
            return devices.OrderBy(d => d.IpAddress).ToList();
        }

        [Fact]
        public void StartSearchListsTwoIndicators()
        {
            Start("127.0.0.2", "--model PR5900 --host alpha --application \"Weigh Count\" --version 2.10");
            Start("127.0.0.3", "--model PR5500 --host beta --application Standard --version 1.04");
            StartSearch();

            // The quoted "Weigh Count" argument gives an application name with a space, which must
            // come through whole.
            Assert.Equal(new[] { "127.0.0.2 alpha PR5900 Weigh Count/2.10", "127.0.0.3 beta PR5500 Standard/1.04" },
                WaitForDevices(2).Select(d => d.IpAddress + " " + d.HostName + " " + d.ModelName + " " + d.Application + "/" + d.ApplicationVersion));
        }

        [Fact]
        public void GetDeviceByUniqueIdOrIpAddress()
        {
            Start("127.0.0.2", "--model PR5900");
            Start("127.0.0.3", "--model PR5500");
            StartSearch();
            List<Device> devices = WaitForDevices(2);

            Device byName = upnp.Execute<Device, Device>("UPnP.GetUPnPDeviceByIpAddressOrUniqueId", new Device { UniqueDeviceName = devices[1].UniqueDeviceName });
            Device byIp = upnp.Execute<Device, Device>("UPnP.GetUPnPDeviceByIpAddressOrUniqueId", new Device { IpAddress = "127.0.0.2" });
            Assert.Equal("127.0.0.3", byName.IpAddress);
            Assert.Equal(devices[0].UniqueDeviceName, byIp.UniqueDeviceName);
        }

        [Fact]
        public void SubscriptionsHearIndicatorComeAndGoUntilRemoved()
        {
            var added = new List<string>();
            var removed = new List<string>();
            // Handlers lock their lists against calls that may come at the same time as each
            // other.
            UPnPDeviceAddedEventHandler onAdded = (sender, device) => { lock (added) added.Add(device.IpAddress); };
            UPnPDeviceRemovedEventHandler onRemoved = (sender, device) => { lock (removed) removed.Add(device.IpAddress); };
            upnp.Execute<UPnPDeviceAddedEventHandler, bool>("UPnP.AddSubscriptionAdded", onAdded);
            upnp.Execute<UPnPDeviceRemovedEventHandler, bool>("UPnP.AddSubscriptionRemoved", onRemoved);
            try
            {
                Process indicator = Start("127.0.0.2", "--model PR5900");
                StartSearch();
                WaitUntil(() => added.Count == 1);
                // The indicator is stopped while the search still runs, so its disappearance must
                // raise the remove event.
                HostFixture.StopIndicator(indicator);
                WaitUntil(() => removed.Count == 1);
                Assert.Equal(new[] { "127.0.0.2" }, added);
                Assert.Equal(new[] { "127.0.0.2" }, removed);
            }
            finally
            {
                // In finally so a failed wait or assertion does not leave these handlers
                // subscribed in the shared host.
                upnp.Execute<UPnPDeviceAddedEventHandler, bool>("UPnP.RemoveSubscriptionAdded", onAdded);
                upnp.Execute<UPnPDeviceRemovedEventHandler, bool>("UPnP.RemoveSubscriptionRemoved", onRemoved);
            }

            // Once removed, they hear nothing of an indicator that comes and goes.
            Process again = Start("127.0.0.3", "--model PR5500");
            WaitForDevices(1);
            HostFixture.StopIndicator(again);
            WaitForDevices(0);
            Assert.Single(added);
            Assert.Single(removed);
        }

        [Fact]
        public void IndicatorOfOtherModelIsNotListed()
        {
            Start("127.0.0.2", "--model PR5900");
            Start("127.0.0.3", "--model PR1234");
            StartSearch();

            // Both answer the first search; wait past its answer time once the first one is listed.
            WaitForDevices(1);
            Thread.Sleep(1500);
            Assert.Equal(new[] { "PR5900" }, WaitForDevices(1).Select(d => d.ModelName));
        }
    }
}
