/*
 * Drives the add-device screen end to end on the test thread. Each test builds a Site, which
 * installs a dispatcher-backed synchronization context, a fresh database and two loopback devices.
 * The test then runs AddDeviceViewModel commands and checks the perimeter, the device tree,
 * message boxes, the system log and database rows. Work the view models post back to the UI thread
 * runs only while WaitFor pumps the dispatcher, so every check after an asynchronous command waits
 * through it first. Disposing Site closes connections, stops the device network, drops the
 * database and restores the previous context.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using Devices;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.Surveillance;
using JALTEVIK.ViewModels.SystemLog;
using Xunit;

namespace JALTEVIK.Tests.Devices
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so this class and the other
    /// Database-collection classes never use the database or the static ApplicationSettings at the
    /// same time.
    /// </summary>
    [Collection("Database")]
    public class DeviceTests
    {
        // Mono's WindowsBase has no DispatcherSynchronizationContext: this one, like WPF's, hands
        // what is posted to it to the test thread's dispatcher.
        internal sealed class UiContext : SynchronizationContext
        {
            /// <summary>
            /// Captured when the context is built, so posts go to the dispatcher of the
            /// constructing thread, which is the test thread in Site's constructor.
            /// </summary>
            private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

            public override void Post(SendOrPostCallback d, object state)
            {
                // Normal outranks the Background item that WaitFor queues, so callbacks already
                // waiting run before that pump's frame ends.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => d(state)));
            }
        }

        // The device screens as the start joins them on the UI thread, over a new database, with a
        // stand-in camera (one channel) and recorder (four channels, two alarm inputs) on loopback.
        internal sealed class Site : IDisposable
        {
            /// <summary>
            /// Kept so Dispose can put back whatever context the test thread had before UiContext
            /// replaced it.
            /// </summary>
            private readonly SynchronizationContext _previousContext = SynchronizationContext.Current;
            /// <summary>
            /// Field initializers run before the constructor body, so the database exists before
            /// any repository or view model below is made.
            /// </summary>
            private readonly TestDatabase _database = new TestDatabase();
            private readonly StandInNetwork _network = new StandInNetwork(0);
            public readonly StandInDevice Camera, Recorder;
            public readonly SystemLogService Log;
            public readonly SystemPerimeter Perimeter;
            public readonly DeviceTreeViewModel Tree;
            public readonly AddDeviceViewModel Vm;
            /// <summary>
            /// Every message box the view model raises, appended under the list's own lock; tests
            /// compare counts taken before and after a command.
            /// </summary>
            public readonly List<MessageBoxEventArgs> Messages = new List<MessageBoxEventArgs>();

            public Site(params PasswordsRecord[] defaultLogins)
            {
                // Reset followed by Initialize rebinds DispatcherHelper to this thread's
                // dispatcher, so view models marshalling through it reach the thread WaitFor
                // pumps, even after an earlier test bound it elsewhere.
                DispatcherHelper.Reset();
                DispatcherHelper.Initialize();
                // Set before any view model is built, so whatever they capture from
                // SynchronizationContext.Current routes back to this thread through UiContext.
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                Log = new SystemLogService();
                // The search port has to be in the settings before any search starts, or the
                // search would not reach this network's devices.
                ApplicationSettings.DeviceSearchPort = _network.SearchPort;
                // The two devices take different passwords, so a test can tell which login opened
                // which device.
                Camera = _network.Add(new StandInDevice("127.0.0.2", "admin", "12345", 1, 0));
                Recorder = _network.Add(new StandInDevice("127.0.0.3", "admin", "54321", 4, 2));
                var passwords = new PasswordsForAuthenticationRepository();
                // Written before the view model is built, so the default login table it works with
                // already holds these records.
                foreach (var record in defaultLogins)
                    passwords.Update(record);
                Perimeter = new SystemPerimeter(Log);
                Tree = new DeviceTreeViewModel(Perimeter, new RepositoryManager(), Log);
                Vm = new AddDeviceViewModel(Tree, Perimeter, Log, passwords) { IsSelectedHandleTab = true };
                Vm.OnMessageBoxShow += (sender, e) => { lock (Messages) Messages.Add(e); };
            }

            public IDevice AddByHand(StandInDevice device, string password)
            {
                // Count before the command: the wait needs a message newer than this, so older
                // messages can't end it early.
                var shown = Messages.Count;
                Vm.IpAdress = device.Address;
                Vm.Port = device.Port;
                Vm.UserName = "admin";
                Vm.Password = password;
                Vm.ManualAddDeviceCommand.Execute(null);
                // Waiting on both keeps the lookup below from running while the add is still
                // flagged as started.
                WaitFor(() => Messages.Count > shown && !Vm.IsAddCommandStarted);
                // Null when the add failed, since no device with that IP reached the perimeter.
                return Perimeter.DeviceCollection.SingleOrDefault(d => d.IP == device.Address);
            }

            public void Search()
            {
                Vm.StartSearchCommand.Execute(null);
                // The start command disabling itself shows the search is under way.
                Assert.False(Vm.StartSearchCommand.CanExecute(null));
                // Two rows: the Camera and the Recorder, the only devices Site put on the network.
                WaitFor(() => Vm.DeviceSearchResult.Count == 2);
                Vm.StopSearchCommand.Execute(null);
            }

            // Runs what the other threads hand to the UI thread until the condition holds.
            public static void WaitFor(Func<bool> condition)
            {
                // At most 500 rounds with a 20 ms sleep each, so about ten seconds plus pumping
                // time before the final assertion fails the test.
                for (var tries = 0; tries < 500 && !condition(); tries++)
                {
                    // PushFrame runs dispatcher work until the Background item below sets Continue
                    // to false; higher-priority work queued earlier runs first, so each round
                    // drains what was posted so far.
                    var frame = new DispatcherFrame();
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                    Dispatcher.PushFrame(frame);
                    // Gives the other threads time to move on and post more before the next round.
                    Thread.Sleep(20);
                }
                // Checked once more so a condition that never held fails here instead of letting
                // the test carry on.
                Assert.True(condition());
            }

            public void Dispose()
            {
                // Teardown runs roughly in reverse of construction: open connections first, then
                // the device network, the database, and last the old synchronization context.
                Perimeter.CloseAllConnections();
                _network.Dispose();
                _database.Dispose();
                SynchronizationContext.SetSynchronizationContext(_previousContext);
            }
        }

        [SqliteFact]
        public void TheSearchFindsTheStandInDevicesAndMarksTheOneAlreadyAdded()
        {
            using (var site = new Site())
            {
                // Adding the camera first makes it the search row already in the perimeter.
                site.AddByHand(site.Camera, "12345");

                site.Search();

                Assert.Equal(new[] { true, false }, site.Vm.DeviceSearchResult.OrderBy(r => r.IpAddress).Select(r => r.AlreadyInPerimeter));
                Assert.Equal(1, site.Vm.DeviceInPerimeterSearchResult);
                Assert.Equal(1, site.Vm.NewDeviceCount);
            }
        }

        [SqliteFact]
        public void ABulkAddTriesTheDefaultLoginsAndStoresTheRecorderWithItsChannels()
        {
            // Only the second login opens the recorder, so the bulk add has to go past the first;
            // the stored password shows which login won.
            using (var site = new Site(new PasswordsRecord { Login = "admin", Password = "12345" },
                                       new PasswordsRecord { Login = "admin", Password = "54321" }))
            {
                site.Search();
                var row = site.Vm.DeviceSearchResult.Single(r => r.IpAddress == site.Recorder.Address);
                // Only the recorder row is selected, so only it should be added.
                site.Vm.SelectedAutoSearchItems = new List<object> { row };

                site.Vm.AddSelectedDeviceCommand.Execute(null);

                Site.WaitFor(() => site.Messages.Count == 1 && !site.Vm.IsAddCommandStarted);
                Assert.Equal(Resources.MessageBox_AddDeviceSuccess, site.Messages[0].Message);
                Assert.True(row.AlreadyInPerimeter);
                var recorder = site.Perimeter.DeviceCollection.Single();
                // Zero cameras and one recorder, since the camera row was never selected.
                Assert.Equal(new[] { 0, 1 }, new[] { site.Vm.CamerasCount, site.Vm.VrCount });
                // The recorder brings its four channels into the tree.
                Assert.Equal(4, site.Tree.DeviceCollection.Single().ChannelCollection.Count());
                using (var db = new JalteVikEntities())
                {
                    var stored = db.devices.Include(d => d.channels).Single();
                    // is_removed 0 marks a live row, and the stored id matches the perimeter's
                    // device.
                    Assert.Equal(new object[] { recorder.Id, "54321", 0 }, new object[] { stored.id, stored.password, stored.is_removed });
                    // Channel rows ordered by channel_number line up with the perimeter's channel
                    // order.
                    Assert.Equal(recorder.Channels.Select(c => c.Id), stored.channels.OrderBy(c => c.channel_number).Select(c => c.id));
                }
            }
        }

        [SqliteFact]
        public void AManualAddWithARefusedLoginEndsInTheErrorMessageAndALogRecordOnTheOpenSessionLogPanel()
        {
            using (var site = new Site())
            {
                // The panel is open before the add, so the log record written on failure reaches
                // its SearchResults.
                var panel = new SessionLogViewModel(site.Log, new SessionLogSettingsViewModel(new RepositoryManager()), true);
                Thread changedOn = null;
                panel.SearchResults.CollectionChanged += (sender, e) => changedOn = Thread.CurrentThread;

                // The recorder's password is 54321, so 12345 is refused.
                site.AddByHand(site.Recorder, "12345");

                // The panel's collection changed on the test thread, not on whatever thread ran
                // the add.
                Assert.Same(Thread.CurrentThread, changedOn);

                Assert.Equal(Resources.MessageBox_AddDeviceError, site.Messages.Single().Message);
                Assert.Empty(site.Perimeter.DeviceCollection);
                using (var db = new JalteVikEntities())
                    Assert.Equal("Не удалось добавить устройство 127.0.0.3:" + site.Recorder.Port, db.system_log.Single().message);

                // A port no device can have: the add fails before any device is reached.
                site.Vm.Port = 70000;
                // The view model keeps the recorder's address and refused login from the earlier
                // attempt; only the port changes.
                site.Vm.ManualAddDeviceCommand.Execute(null);
                Site.WaitFor(() => site.Messages.Count == 2 && !site.Vm.IsAddCommandStarted);
                Assert.Equal(Resources.MessageBox_AddDeviceError, site.Messages[1].Message);
            }
        }

        [SqliteFact]
        public void ACancelledManualAddClosesItsConnectionAndAddsNothing()
        {
            using (var site = new Site())
            {
                // A device that takes the connection and does not answer the login.
                var silent = new TcpListener(IPAddress.Parse("127.0.0.5"), 0);
                silent.Start();
                site.Vm.IpAdress = "127.0.0.5";
                // Port 0 in the listener lets the system pick a free port, read back here from
                // LocalEndpoint.
                site.Vm.Port = ((IPEndPoint)silent.LocalEndpoint).Port;
                site.Vm.UserName = "admin";
                site.Vm.ManualAddDeviceCommand.Execute(null);
                // AcceptTcpClient waits for the view model's connection; a command that blocked
                // until the login answer would hang the test here.
                using (var connection = silent.AcceptTcpClient())
                {
                    // A read that waits more than five seconds throws instead of hanging the test.
                    connection.ReceiveTimeout = 5000;
                    var reader = new StreamReader(connection.GetStream());
                    // The first line the client sends starts with LOGIN, showing the add reached
                    // the login step.
                    Assert.StartsWith("LOGIN", reader.ReadLine());

                    site.Vm.CancelManualAddCommand.Execute(null);

                    // Null means the client closed its end: the cancel shut the connection.
                    Assert.Null(reader.ReadLine());
                }
                silent.Stop();
                Assert.False(site.Vm.IsAddCommandStarted);
                Assert.Empty(site.Perimeter.DeviceCollection);
                // No message box at all, so a cancelled add ends silently.
                Assert.Empty(site.Messages);
            }
        }

        [SqliteFact]
        public void AnAddThatIsCancelledTimedOutOrOverStopsBothTimeOuts()
        {
            using (var site = new Site(new PasswordsRecord { Login = "admin", Password = "12345" }))
            {
                // Reflection reads the two private DispatcherTimer fields by name; a renamed field
                // makes GetField return null and the test fails at this line.
                var timers = new[] { "_addProcessTimer", "_addSelectedDeviceCommandTimer" }.Select(name =>
                    (DispatcherTimer)typeof(AddDeviceViewModel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(site.Vm)).ToArray();
                // A device that takes the connection and does not answer the login, as a search row.
                var silent = new TcpListener(IPAddress.Parse("127.0.0.5"), 0);
                silent.Start();
                var port = ((IPEndPoint)silent.LocalEndpoint).Port;
                // A search row pointing at the silent listener, so a bulk add tries to log in
                // there.
                site.Vm.SelectedAutoSearchItems = new List<object> { new DeviceInfoViewModel(new DeviceSearchInfo("127.0.0.5", port, null, null)) };
                // Starts an add, takes its connection, runs the ending action while the login is
                // unanswered, then checks that the add is over and both timers are stopped.
                Action<Action, Action> endWhileWaiting = (add, end) =>
                {
                    add();
                    using (silent.AcceptTcpClient())
                        end();
                    Assert.False(site.Vm.IsAddCommandStarted);
                    Assert.Equal(new[] { false, false }, timers.Select(t => t.IsEnabled));
                };

                // Each tab's cancel during the other kind of add (the manual one before any manual add).
                endWhileWaiting(() => site.Vm.AddSelectedDeviceCommand.Execute(null), () => site.Vm.CancelManualAddCommand.Execute(null));
                site.Vm.IpAdress = "127.0.0.5";
                site.Vm.Port = port;
                site.Vm.UserName = "admin";
                // A manual add ended by the bulk tab's cancel.
                endWhileWaiting(() => site.Vm.ManualAddDeviceCommand.Execute(null), () => site.Vm.CancelAddSelectedDevicesCommand.Execute(null));
                // A bulk add's time-out, made short.
                timers[1].Interval = TimeSpan.FromMilliseconds(100);
                // Here nothing cancels; the 100 ms timer ends the add. WaitFor pumps the
                // dispatcher so the DispatcherTimer's tick can run on this thread.
                endWhileWaiting(() => site.Vm.AddSelectedDeviceCommand.Execute(null), () => Site.WaitFor(() => !site.Vm.IsAddCommandStarted));
                silent.Stop();

                // A successful add afterwards must also leave both timers off.
                site.AddByHand(site.Camera, "12345");
                Assert.Equal(new[] { false, false }, timers.Select(t => t.IsEnabled));
            }
        }

        [SqliteFact]
        public void RemovingADeviceTakesItOutOfThePerimeterAndTheTreeAndMarksItRemoved()
        {
            using (var site = new Site())
            {
                var camera = site.AddByHand(site.Camera, "12345");
                site.AddByHand(site.Recorder, "54321");
                // One camera and one recorder in the perimeter before the removal.
                Assert.Equal(new[] { 1, 1 }, new[] { site.Vm.CamerasCount, site.Vm.VrCount });

                site.Perimeter.RemoveDevice(camera);

                // The tree follows the perimeter through the dispatcher, so the test waits for it.
                Site.WaitFor(() => site.Tree.DeviceCollection.Count() == 1);
                Assert.Equal(new[] { 0, 1 }, new[] { site.Vm.CamerasCount, site.Vm.VrCount });
                // The removed camera's channel is reported as deleted.
                Assert.True(site.Perimeter.IsDeletedChannel(camera.Channels.Single().Id));
                // A second SystemPerimeter over the same database sees the camera as removed; its
                // connections are closed at once, since only its removed list is checked.
                var restarted = new SystemPerimeter(site.Log);
                restarted.CloseAllConnections();
                Assert.Equal(camera.Id, restarted.RemovedDeviceCollection.Single().Id);
                using (var db = new JalteVikEntities())
                    Assert.Equal(1, db.devices.Include(d => d.channels).Single(d => d.id == camera.Id).channels.Count);
            }
        }

        [SqliteFact]
        public void TheDefaultLoginTableIsSavedAndReadBack()
        {
            using (var site = new Site(new PasswordsRecord { Login = "admin", Password = "12345" }))
            {
                // Edits one loaded record and appends another, as the grid would.
                site.Vm.DefaultPasswordCollection[0].Password = "00000";
                site.Vm.DefaultPasswordCollection.Add(new PasswordsRecord { Login = "root", Password = "pass" });
                // Set by hand, the way the grid's edit handling would set it.
                site.Vm.IsPasswordGridModified = true;

                site.Vm.SavePasswordsCommand.Execute(null);

                // Saving clears the modified flag.
                Assert.False(site.Vm.IsPasswordGridModified);
                // A new repository reads back both records, the edited one first.
                Assert.Equal(new[] { "admin:00000", "root:pass" },
                             new PasswordsForAuthenticationRepository().GetEntities().Select(r => r.Login + ":" + r.Password));
            }
        }

        [SqliteFact]
        public void AChannelPutIntoANewGroupIsFoundThereAfterAReload()
        {
            using (var site = new Site())
            {
                // The third channel (index 2) of the recorder's four.
                var channel = site.AddByHand(site.Recorder, "54321").Channels.ElementAt(2);
                // A ChannelGroupTree over this perimeter is installed as the static instance the
                // group commands use.
                ChannelGroupTree.Instance = new ChannelGroupTree(site.Perimeter);
                // Creates one group, which becomes the single root item picked on the next line.
                site.Vm.NewGropCommand.Execute(null);
                site.Vm.SelectedChannelGroupTreeItem = ChannelGroupTreeViewModel.Instance.ChannelGroupTreeItems.Single();

                site.Vm.AddChannelToSelectedGroupCommand.Execute(channel);

                // A new ChannelGroupTree stands for a reload: it must find the group and its
                // channel in storage.
                var group = (ChannelGroup)new ChannelGroupTree(site.Perimeter).Root.ChildCollection.Single();
                Assert.Equal("Новая группа", group.Name);
                Assert.Same(channel, ((ChannelWrapper)group.ChildCollection.Single()).Channel);
                group.Remove();
                // After the removal, a fresh tree finds no groups.
                Assert.Empty(new ChannelGroupTree(site.Perimeter).Root.ChildCollection);
            }
        }

        [SqliteFact]
        public void TheIntegrationClientsAreListedOnlyInATreeThatAsksForThem()
        {
            using (var site = new Site())
            {
                var id = Guid.NewGuid();
                using (var db = new JalteVikEntities())
                {
                    // A user with the integration role, written straight into the database.
                    db.users.Add(new user { id = id.ToString(), username = "Клиент СКУД" }).roles.Add(db.roles.Find("integration"));
                    db.SaveChanges();
                }
                // The setting is static, so finally turns it off again for later tests.
                ApplicationSettings.EnableIntegration = true;
                try
                {
                    // The devices screen's tree, whose removal can't take a client.
                    Assert.Empty(new DeviceTreeViewModel(site.Perimeter, new RepositoryManager(), site.Log).DeviceCollection);
                }
                finally
                {
                    ApplicationSettings.EnableIntegration = false;
                }

                site.Tree.AddIntegrationClient();
                // Called twice, yet the tree holds one client: the second call adds no duplicate.
                site.Tree.AddIntegrationClient();

                var client = site.Tree.DeviceCollection.Single();
                // Name, device guid and status come from the stored user and the connected state.
                Assert.Equal(new object[] { "Клиент СКУД", id, DeviceStatuses.Connected },
                             new object[] { client.Name, client.DeviceModel.DeviceGuid, client.Status });
            }
        }
    }
}
