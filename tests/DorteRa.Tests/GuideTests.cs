using System;
using System.IO;
using System.Linq;
using System.Threading;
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
            return PluginLoader<IRadioProgramGeter>.CreatePluginInstance(typeof(PluginAttribute), typeof(RadioView).Assembly);
        }

        [Fact]
        public void PluginLoaderFindsTheThreeReadersByAttributeGuidAndFolder()
        {
            var names = new[] { "BeldevelMusicProgramGeterPlugin", "BeldevelProgramGeterPlugin", "NikkanSportsProgramGeterPlugin" };
            Assert.Equal(names, LoadPlugins().Select(p => p.GetType().Name).OrderBy(n => n));

            var folder = Path.GetDirectoryName(typeof(RadioView).Assembly.Location);
            Assert.Equal(names, PluginLoader<IRadioProgramGeter>.LoadPluginTypeDirectory(typeof(PluginAttribute), folder).Select(t => t.Name).OrderBy(n => n));

            var byGuid = PluginLoader<IRadioProgramGeter>.CreatePluginInstance(typeof(RadioView).Assembly, typeof(NikkanSportsProgramGeterPlugin).GUID);
            Assert.IsType<NikkanSportsProgramGeterPlugin>(Assert.Single(byGuid));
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
                Assert.Same(plugins[0], window.RadioView.RadioProgramGeter);

                window.SelectedRadioViewModeMenuItemIndex = 2;
                Assert.Same(plugins[2], window.RadioView.RadioProgramGeter);

                window.SelectedRadioViewModeMenuItemGuid = typeof(NikkanSportsProgramGeterPlugin).GUID;
                Assert.IsType<NikkanSportsProgramGeterPlugin>(window.RadioView.RadioProgramGeter);
                Assert.Equal("日刊スポーツ番組表", mode.Text);

                window.RadioViewModeMenuItems.RemoveAt(window.SelectedRadioViewModeMenuItemIndex);
                Assert.Same(window.RadioViewModeMenuItems[0].Getter, window.RadioView.RadioProgramGeter);
                Assert.Equal(PluginAttribute.GetPluginTitle(window.RadioViewModeMenuItems[0].Getter.GetType()) + "表", mode.Text);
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
                watcher.CurrentExceptionChanged += (s, e) => { if (watcher.CurrentException != null) failed.Set(); };
                watcher.RadioProgramGeter = new BeldevelProgramGeterPlugin();
                watcher.CurrentGeterArg = "TBS-RADIO";

                Assert.True(found.Wait(10000));
                var now = DateTime.Now;
                Assert.InRange(now, watcher.CurrentRadioProgram.Begin, watcher.CurrentRadioProgram.End);
                Assert.Equal(watcher.CurrentRadioProgram.End, watcher.NextRadioProgram.Begin);
                Assert.NotEqual(watcher.CurrentRadioProgram.Title, watcher.NextRadioProgram.Title);

                watcher.CurrentGeterArg = "NOWHERE";
                Assert.True(failed.Wait(10000));
                Assert.Null(watcher.CurrentRadioProgram);
            }
        }
    }
}
