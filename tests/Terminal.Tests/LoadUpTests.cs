using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using quaravan.Core.DB;
using quaravan.Core.DB.Terminal;
using quaravan.Terminal.Communication;
using Xunit;

namespace Terminal.Tests
{
    [Collection("Config")]
    public class LoadUpTests
    {
        [Fact]
        public void BootAnnouncementConnectsToTheTerminalWhichIsRegisteredUnderItsAddressAndMac()
        {
            TestConfigFactory.Register();
            string[] created = null;
            TerminalServerFixture.Set("JobFactory", new Fake<IJobFactory>().On("GetAll", a => new List<IJob>()).Object);
            TerminalServerFixture.Set("LoadUpFactory", new Fake<ILoadUpFactory>()
                .On("Create", a => { created = new[] { (string)a[0], (string)a[1] }; return new Fake<ILoadUp>().Set("IpAddress", a[0]).Object; }).Object);
            MethodInfo process = typeof(BootMonitorLoadUp).GetMethod("Process", BindingFlags.NonPublic | BindingFlags.Instance);

            using (LoadUpTerminal.LoadUpTerminal terminal = new LoadUpTerminal.LoadUpTerminal())
            {
                IPEndPoint from = new IPEndPoint(terminal.Address, 40000);
                // A broadcast shorter than 256 bytes is not a terminal's.
                process.Invoke(BootMonitorLoadUp.GetInstance(), new object[] { new byte[100], from });
                Assert.False(terminal.Received.TryTake(out _, TimeSpan.FromSeconds(1)));

                process.Invoke(BootMonitorLoadUp.GetInstance(), new object[] { terminal.Announcement("0011223344AB"), from });
                Assert.True(terminal.Received.TryTake(out KeyValuePair<byte, byte[]> first, TimeSpan.FromSeconds(15)));
                Assert.Equal(LoadUpTerminal.LoadUpTerminal.EmbeddedIdCommand, first.Key);

                Stopwatch watch = Stopwatch.StartNew();
                while (created == null && watch.Elapsed < TimeSpan.FromSeconds(15)) Thread.Sleep(50);
                Assert.Equal(new[] { terminal.Address.ToString(), "44AB" }, created);
            }
        }
    }
}
