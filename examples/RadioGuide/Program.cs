using System;
using System.Windows.Forms;
using DorteRa.Core;
using DorteRa.Core.Radio;

namespace RadioGuide
{
    /// <summary>
    /// Example host of the program guide: a RadioWindow with the reader plugins of DorteRa.Core as
    /// its modes and the Mufi stations as its columns.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            RadioWindow window = new RadioWindow();
            foreach (RadioView.RadioStation station in RadioView.BeldevelRadioStation)
            {
                window.RadioView.Stations.Add(station);
            }
            // The plugins are added once the window has its handle: the first one becomes the
            // view's source, and the view hands its fetched listings to the window's thread.
            window.Load += delegate
            {
                foreach (IRadioProgramGeter plugin in PluginLoader<IRadioProgramGeter>.CreatePluginInstance(typeof(PluginAttribute), typeof(RadioView).Assembly))
                {
                    window.RadioViewModeMenuItems.Add(new RadioWindow.RadioViewModeMenuItem(plugin));
                }
            };
            Application.Run(window);
        }
    }
}
