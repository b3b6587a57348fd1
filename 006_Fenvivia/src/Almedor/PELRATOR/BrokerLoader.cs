/*
 * Loads broker plugins from files in the executing assembly's folder that match the asmName
 * pattern, creating a "BrokerCreater" object from each file. Each object that implements
 * IBrokerCreater is counted; without a trading center it only loads market config, otherwise it is
 * logged and initialized with that center.
 */
using System.Windows.Forms;
using System.IO;

namespace Almedor.PELRATOR
{
  public class BrokerLoader
  {
    public static int Load(Fenvivia.BrokerConnectionsTradingCenter tradingCenter, string asmName)
    {
      int result = 0;

      var currAsm = System.Reflection.Assembly.GetExecutingAssembly();
      var currDir = Path.GetDirectoryName(currAsm.Location);

      var files = Directory.GetFiles(currDir, asmName);
      object obj;
      Fenvivia.IBrokerCreater ibc;
      foreach (string file in files)
      {
        obj = Fenvivia.Tools.CreateAssemblyObject(file + "#BrokerCreater");
        ibc = obj as Fenvivia.IBrokerCreater;
        if (ibc != null)
        {
          result++;

          if (tradingCenter == null)
            ibc.LoadMarketConfig();
          else
          {
            tradingCenter.WriteLogMsg(Fenvivia.MessageLevel.Information, "Broker plugin: " + obj.GetType().Assembly.ToString());
            ibc.Initialize(tradingCenter);
          }
        }
      }

      // The count of files that produced an IBrokerCreater; zero if none matched.
      return result;
    }

  }
}
