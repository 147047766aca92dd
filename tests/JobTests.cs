// Drives the pages with the launcher stand-in's own commands (without the focus that freezes
// ResetWaitPage), one test a job, then the error paths; each on a copy of engine.txt.
using System;
using System.IO;
using System.Windows;
using System.Windows.Navigation;
using LorsaRex.Runtime;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyreLia.Tests
{
    /// <summary>
    /// Runs the launcher's own Do and Print against the app's pages, with console output captured
    /// and message-box answers fed from a string. Each test gets a fresh temporary copy of
    /// engine.txt, named through LORSAREX_ENGINE, and a bridge singleton that is rebuilt from that
    /// copy. Run never calls Focus the way Main does. The shared statics (the environment variable,
    /// Console, Application.Current and the bridge) are why parallel runs are switched off.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// This is a launcher "open" command plus the view folder; each test appends a page name
        /// and its query.
        /// </summary>
        private const String Views = "open /CyreLia;component/Views/";
        private readonly NavigationService gPhone = new NavigationService();
        private readonly String gEngine = Path.GetTempFileName();
        private readonly StringWriter gScreen = new StringWriter();
        private Boolean gEnded = false;

        public JobTests()
        {
            // Overwrite must be true because GetTempFileName has already created an empty file at
            // that path.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "engine.txt"), gEngine, true);
            Environment.SetEnvironmentVariable("LORSAREX_ENGINE", gEngine);
            // GetInstance may hand back a bridge that holds an earlier test's groups; DeInit drops
            // it, so the pages' next GetInstance reads this copy.
            LorsaRexCellularBridge.GetInstance().DeInit();
            // Application.Current outlives each test, so Dispose has to unsubscribe, or an earlier
            // test's handler would keep setting its own flag.
            Application.Current.Exit += OnExit;
            Console.SetOut(gScreen);
            // The launcher URI has no XAML behind it, so Content is null; once a page is opened,
            // this becomes its back entry.
            gPhone.Navigate(new Uri("/Launcher;component/MainPage.xaml", UriKind.Relative));
        }

        public void Dispose()
        {
            Application.Current.Exit -= OnExit;
            File.Delete(gEngine);
        }

        private void OnExit(Object sender, EventArgs e)
        {
            gEnded = true;
        }

        // Types the lines as the launcher reads them, with the answers for message boxes; returns
        // what was printed.
        private String Run(String answers, params String[] lines)
        {
            // MessageBox.Show reads its OK/Cancel answer from Console.In, one line each time it
            // asks.
            Console.SetIn(new StringReader(answers));
            // After clearing, the returned text holds only this run: message boxes written during
            // Do and each Print.
            gScreen.GetStringBuilder().Clear();
            foreach (String line in lines)
            {
                Launcher.Program.Do(gPhone, line);
                gScreen.Write(Launcher.Program.Print(gPhone));
            }
            return gScreen.ToString();
        }

        [Fact]
        public void ReadPageListsTheGroupsOfItsKind()
        {
            // The first printed line is "== " plus the source, so it ends with the query's
            // "=True", followed by the numbered group names.
            Assert.EndsWith("=True\n  0. Data Connection\n  1. Data LTE Cells\n  2. Data Throttling\n", Run("", Views + "ReadPage.xaml?group=data&editable=True"));
            Assert.EndsWith("=False\n  0. Debug Logging\n  1. Debug Protocol Trace\n  2. Debug Crash Dump\n", Run("", Views + "ReadPage.xaml?group=debug&editable=False"));
            // A kind given as "Data" is expected to list nothing, so the screen ends right after
            // the header line.
            Assert.EndsWith("=True\n", Run("", Views + "ReadPage.xaml?group=Data&editable=True"));
        }

        [Fact]
        public void FailedFetchShowsTheStatus()
        {
            File.Delete(gEngine);
            // 80070002 is the HResult of FileNotFoundException, shown as eight hex digits.
            Assert.Contains("Fetching Groups failed: 80070002", Run("", Views + "ReadPage.xaml?group=data&editable=True"));
        }

        [Fact]
        public void BackOnReadPageClosesTheBridgeAndEndsTheApp()
        {
            Run("", Views + "ReadPage.xaml?group=data&editable=True");
            LorsaRexCellularBridge bridge = LorsaRexCellularBridge.GetInstance();
            Run("", "back");
            // Back on ReadPage ended the app, and GetInstance now gives a new object, so the old
            // one was dropped with DeInit.
            Assert.True(gEnded);
            Assert.NotSame(bridge, LorsaRexCellularBridge.GetInstance());
        }

        [Fact]
        public void TappingAGroupOpensItsItemsAndBackReturns()
        {
            // Picking entry 1 opens group 23; ValueBox is still empty because no item has been
            // picked yet.
            Assert.EndsWith("DetailsPage.xaml?id=23&editable=True\n  0. Scan Enabled\n  1. LTE Available\nValueBox: <>\n[Set]\n", Run("", Views + "ReadPage.xaml?group=data&editable=True", "pick 1"));
            Assert.EndsWith("=True\n  0. Data Connection\n  1. Data LTE Cells\n  2. Data Throttling\n", Run("", "back"));
        }

        [Fact]
        public void SetValueReachesTheEngineOnlyWhenEditable()
        {
            // Read-only mode: the value area shows "0", and there are no ValueBox or Set lines
            // because Print skips collapsed elements.
            Assert.EndsWith("Roaming Allowed\n0\n", Run("", Views + "ReadPage.xaml?group=data&editable=False", "pick 0", "pick 1"));
            Assert.EndsWith("  1. Roaming Allowed\n1\nValueBox: <1>\n[Set]\n", Run("", "back", Views + "ReadPage.xaml?group=data&editable=True", "pick 0", "pick 1", "type ValueBox 1", "tap Set"));
            Assert.Contains("20\tData Connection\t2\tRoaming Allowed\t1\n", File.ReadAllText(gEngine));
        }

        [Fact]
        public void FailedSetShowsTheStatus()
        {
            Run("", Views + "DetailsPage.xaml?id=20&editable=True", "pick 0");
            File.Delete(gEngine);
            // SetGroup's read fails, so it returns the stored HResult, -2147024894, which
            // ToString("X8") prints as 80070002.
            Assert.EndsWith("Setting the value failed: 80070002\n", Run("", "type ValueBox apn", "tap Set"));
        }

        [Fact]
        public void DiagPageShowsAndSetsTheUsbMode()
        {
            Assert.Contains("(*) Default\n( ) Serial\n", Run("", Views + "DiagPage.xaml"));
            Run("", "tap Serial", "tap Set");
            // Set on DiagPage moves to ResetWaitPage without a query.
            Assert.Equal("/CyreLia;component/Views/ResetWaitPage.xaml", gPhone.CurrentSource.OriginalString);
            // A fresh DiagPage shows Serial checked, so the mode reached the engine file.
            Assert.Contains("( ) Default\n(*) Serial\n", Run("", Views + "DiagPage.xaml"));
        }

        [Fact]
        public void DiagPageFlagsAnUnknownModeAndAFailedSet()
        {
            File.WriteAllText(gEngine, "50\tUSB Configuration\t1\tUSB Mode\tMtpConfig\n");
            Assert.Contains("Engine returned unknown USB mode", Run("", Views + "DiagPage.xaml"));
            File.Delete(gEngine);
            Assert.Contains("System reset failed. Please reboot device manually.", Run("", "tap Default", "tap Set"));
            // The item id "x" makes the bridge's Int32.Parse throw a FormatException, which Access
            // does not catch.
            File.WriteAllText(gEngine, "50\tUSB Configuration\tx\tUSB Mode\tRetailConfig\n");
            Assert.Contains("System reset failed. Please reboot device manually.", Run("", "tap Set"));
        }

        [Fact]
        public void RtnPageResetsOnlyWhenConfirmed()
        {
            Assert.Contains("Phone will reboot and reset.", Run("ok\n", Views + "RtnPage.xaml"));
            // Answering "ok" leaves the app running…
            Assert.False(gEnded);
            Run("cancel\n", Views + "RtnPage.xaml");
            // …while "cancel" ends it.
            Assert.True(gEnded);
        }

        [Fact]
        public void FailedResetShowsAMessage()
        {
            LorsaRexCellularBridge bridge = LorsaRexCellularBridge.GetInstance();
            // Group 60's items are loaded while the file still exists, so the failure comes only
            // after the fetch.
            bridge.GetItemsAsync(bridge.GroupFromId(60), false);
            File.Delete(gEngine);
            Assert.EndsWith("Phone reset failed. Please reset device manually.\n", Run("ok\n", Views + "RtnPage.xaml"));
        }

        [Fact]
        public void ResetWaitPageShowsItsActionAndIgnoresBack()
        {
            Assert.EndsWith("Phone shutdown is in progress...\n Phone will reboot and reset.\n", Run("", Views + "ResetWaitPage.xaml?action=rtn"));
            // Back leaves the page in place: the last header still carries the SCRTN query.
            Assert.EndsWith("?action=SCRTN\nPhone shutdown is in progress...\n Your device will reboot.\n", Run("", Views + "ResetWaitPage.xaml?action=SCRTN", "back"));
            Assert.False(gEnded);
        }

        [Fact]
        public void LteRecordsOfFourFieldsAreListed()
        {
            // The list has no DisplayMemberPath, so Print shows each record through ToString: its
            // four fields joined by ", ".
            Assert.EndsWith("=23\n  0. 1300, 3, 20, -95\n  1. 6300, 20, 10, -101\n", Run("", Views + "LTEAvailableViewPage.xaml?groupid=23"));
        }
    }
}
