using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Fenvivia
{
    static class Program
    {
        /// <summary>
        /// Starts the trading center behind its tray icon, with the broker plug-in beside it.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            //;出場方式
            EMethodCreater_EAuto.Register();
            EMethodCreater_ClearInv.Register();
            EMethodCreater_OrigEType.Register();
            EMethodCreater_DayTrade.Register();

            string logPath = Path.Combine(Application.StartupPath, "Log");
            BrokerConnectionsTradingCenter tc = new BrokerConnectionsTradingCenter(@"Software\Fenvivia", logPath, "Fenvivia", SystemIcons.Application, "Fenvivia", false);
            Almedor.PELRATOR.BrokerLoader.Load(tc, "SorBroker.dll");
            tc.Initialize();
            // The message loop runs with no main form and lasts until Application.Exit is called.
            // Uninitialize runs only after that.
            Application.Run();
            tc.Uninitialize();
        }
    }
}
