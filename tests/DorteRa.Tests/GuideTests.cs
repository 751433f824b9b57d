/*
 * Exercises the plugin loader, the switching of RadioWindow between reader modes, the replacement
 * of a station column in RadioView, and the watcher of the program on air. The view and watcher
 * tests wait for results that arrive asynchronously, either by pumping messages in a loop or by
 * waiting on events, always with a time limit.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DorteRa.Core;
using DorteRa.Core.Radio;
using Xunit;

namespace DorteRa.Tests
{
    public class GuideTests : Scratch
    {
        static IRadioProgramGeter[] LoadPlugins()
        {
            // Creates an instance of each class that carries PluginAttribute in the assembly
            // holding RadioView.
            return PluginLoader<IRadioProgramGeter>.CreatePluginInstance(typeof(PluginAttribute), typeof(RadioView).Assembly);
        }

        [Fact]
        public void PluginLoaderFindsTheThreeReadersByAttributeGuidAndFolder()
        {
            var names = new[] { "BeldevelMusicProgramGeterPlugin", "BeldevelProgramGeterPlugin", "NikkanSportsProgramGeterPlugin" };
            // Names are sorted so the comparison does not depend on the loader's order.
            Assert.Equal(names, LoadPlugins().Select(p => p.GetType().Name).OrderBy(n => n));

            // The directory scan is given ".", so the working directory is first moved to the
            // assembly's folder; this changes process-wide state for any test that runs later.
            Environment.CurrentDirectory = Path.GetDirectoryName(typeof(RadioView).Assembly.Location);
            Assert.Equal(names, PluginLoader<IRadioProgramGeter>.LoadPluginTypeDirectory(typeof(PluginAttribute), ".").Select(t => t.Name).OrderBy(n => n));

            // The GUID overload returns only the type whose GUID matches.
            var byGuid = PluginLoader<IRadioProgramGeter>.CreatePluginInstance(typeof(RadioView).Assembly, typeof(NikkanSportsProgramGeterPlugin).GUID);
            Assert.IsType<NikkanSportsProgramGeterPlugin>(Assert.Single(byGuid));
            // This reader is not among the loaded plugins, and its menu item's text is its bare
            // type name.
            Assert.Equal("BeldevelMusicProgramGeter", new RadioWindow.RadioViewModeMenuItem(new BeldevelMusicProgramGeter()).Text);
        }

        [Fact]
        public void RadioWindowSwitchesItsViewBetweenTheModes()
        {
            using (var window = new RadioWindow())
            {
                var plugins = LoadPlugins();
                foreach (var plugin in plugins)
                {
                    window.RadioViewModeMenuItems.Add(new RadioWindow.RadioViewModeMenuItem(plugin));
                }
                var mode = ((StatusStrip)window.Controls["statusStrip1"]).Items["toolStripStatusLabel_Mode"];
                // Adding the first mode item makes its reader the view's source.
                Assert.Same(plugins[0], window.RadioView.RadioProgramGeter);

                window.SelectedRadioViewModeMenuItemIndex = 2;
                Assert.Same(plugins[2], window.RadioView.RadioProgramGeter);

                // Selecting by GUID also sets the status label to the plugin title followed by 表.
                window.SelectedRadioViewModeMenuItemGuid = typeof(NikkanSportsProgramGeterPlugin).GUID;
                Assert.IsType<NikkanSportsProgramGeterPlugin>(window.RadioView.RadioProgramGeter);
                Assert.Equal("日刊スポーツ番組表", mode.Text);

                // Removing the selected item falls back to the first remaining one, for both the
                // view's reader and the label.
                window.RadioViewModeMenuItems.RemoveAt(window.SelectedRadioViewModeMenuItemIndex);
                Assert.Same(window.RadioViewModeMenuItems[0].Getter, window.RadioView.RadioProgramGeter);
                Assert.Equal(PluginAttribute.GetPluginTitle(window.RadioViewModeMenuItems[0].Getter.GetType()) + "表", mode.Text);
            }
        }

        [Fact]
        public void ReplacedStationGetsItsListingAndTheOldOneIsLetGo()
        {
            using (var form = new Form())
            {
                var view = new RadioView { Dock = DockStyle.Fill, RadioProgramGeter = new BeldevelProgramGeterPlugin(), ViewDateTime = new DateTime(2026, 3, 1, 10, 0, 0) };
                form.Controls.Add(view);
                form.Show();
                // Stations 0, 2 and 3 are added; index 1, holding station 2, is then replaced by
                // station 1, giving the order 0, 1, 3.
                var stations = RadioView.BeldevelRadioStation.ToArray();
                foreach (var i in new[] { 0, 2, 3 })
                {
                    view.Stations.Add(stations[i]);
                }
                var old = view.Stations[1];
                view.Stations[1] = stations[1];
                Assert.Same(stations[1], view.Stations[1]);

                // The pointer rests on the second column at 10:30, where the test data holds 昼の番組.
                var point = view.Controls[0].PointToScreen(new Point(view.ItemWidth + 10, view.ItemHeight / 2));
                // Moves the real cursor onto the point, shifting it by one pixel on alternate
                // passes so the control sees movement. It pumps messages until an item whose title
                // differs from other is under the pointer, or ten seconds pass, and then returns
                // that title or null.
                string Hover(string other)
                {
                    var until = DateTime.Now.AddSeconds(10);
                    while (DateTime.Now < until && (view.MouseItem == null || view.MouseItem.Title == other))
                    {
                        Cursor.Position = point + new Size(DateTime.Now.Millisecond % 2, 0);
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    return view.MouseItem?.Title;
                }
                Assert.Equal("昼の番組", Hover(null));

                // Only the new station's options reload its column: the old one's are unhooked.
                old.Option[typeof(BeldevelProgramGeterPlugin).GUID] = "";
                // One pump lets any pending reload run; the unchanged title shows the replaced
                // station no longer reloads the column.
                Application.DoEvents();
                Assert.Equal("昼の番組", view.MouseItem.Title);
                stations[1].Option[typeof(BeldevelProgramGeterPlugin).GUID] = "";
                // Clearing the new station's option for this reader reloads its column, which then
                // shows the reader's message in place of the listing.
                Assert.Equal("Mufiについての設定が未設定です。", Hover("昼の番組"));
            }
        }

        [Fact]
        public void WatcherReportsTheProgramOnAirAndTheNextOrTheFailure()
        {
            using (var watcher = new CurrentRadioProgramWatcher())
            using (var found = new ManualResetEventSlim())
            using (var failed = new ManualResetEventSlim())
            {
                watcher.CurrentRadioProgramChanged += (s, e) => { if (watcher.CurrentRadioProgram != null) found.Set(); };
                // The handler waits on a thread that sets the argument, as a synchronous marshal would.
                watcher.CurrentExceptionChanged += (s, e) =>
                {
                    // The nested Task.Run must finish within five seconds; failed is set only when
                    // it does, so a deadlock in the watcher fails the wait below.
                    if (watcher.CurrentException != null && Task.Run(() => watcher.CurrentGeterArg = null).Wait(5000)) failed.Set();
                };
                watcher.RadioProgramGeter = new BeldevelProgramGeterPlugin();
                watcher.CurrentGeterArg = "TBS-RADIO";

                Assert.True(found.Wait(10000));
                var now = DateTime.Now;
                // The current program must span now, and the next one must start where it ends
                // with a different title.
                Assert.InRange(now, watcher.CurrentRadioProgram.Begin, watcher.CurrentRadioProgram.End);
                Assert.Equal(watcher.CurrentRadioProgram.End, watcher.NextRadioProgram.Begin);
                Assert.NotEqual(watcher.CurrentRadioProgram.Title, watcher.NextRadioProgram.Title);

                // An unknown station id must raise the exception event, after which no current
                // program is held.
                watcher.CurrentGeterArg = "NOWHERE";
                Assert.True(failed.Wait(10000));
                Assert.Null(watcher.CurrentRadioProgram);
            }
        }
    }
}
