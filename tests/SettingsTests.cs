using Fenvivia;
using Microsoft.Win32;
using Xunit;

public class SettingsTests
{
    const string RegKey = @"Software\FenviviaTests\Settings";

    [Fact]
    public void CommonSettings_SaveThenLoad_KeepsTheSettings()
    {
        try
        {
            // The log path passed on this first load is saved.
            var cs = CommonSettings.Load(RegKey, "/tmp/log-a");
            cs.LastOrderID = 4321;
            cs.LogDetailFlag = (LogDetailFlag)3;
            cs.IsSendAppMsg = true;
            cs.AppID = "app-user";
            cs.IsSMART_OCO = true;
            cs.SMART_OCO_Setting.TradeThroughSendAll = true;
            cs.SMART_OCO_Setting.TradeNotThroughSortedType = SMART_OCO_SortedType.Quantity;
            cs.WashPriceRange = 0.25;
            // Save returns an empty string on success.
            Assert.Equal(string.Empty, cs.Save(RegKey));

            // A different log path passed here; the assertion shows the saved one is kept.
            var back = CommonSettings.Load(RegKey, "/tmp/log-b");
            Assert.Equal(4321, back.LastOrderID);
            Assert.Equal((LogDetailFlag)3, back.LogDetailFlag);
            Assert.Equal("/tmp/log-a", back.LogPath);
            Assert.True(back.IsSendAppMsg);
            Assert.Equal("app-user", back.AppID);
            Assert.True(back.IsSMART_OCO && back.SMART_OCO_Setting.TradeThroughSendAll);
            Assert.Equal(SMART_OCO_SortedType.Quantity, back.SMART_OCO_Setting.TradeNotThroughSortedType);
            Assert.Equal(0.25, back.WashPriceRange);
        }
        finally
        {
            // Removes the whole test tree; false means no error if absent.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\FenviviaTests", false);
        }
    }

    [Fact]
    public void InventoryCommonSetting_SaveThenLoad_KeepsUpdateMethodAndExitType()
    {
        try
        {
            var s = new InventoryCommonSetting { UpdateFlags = InventoryUpdateFlags.InitByManualDealUpdate, InventoryExitType = OrderEType.Exit };
            // An empty string means the save succeeded.
            Assert.Equal(string.Empty, s.Save(RegKey));

            var back = new InventoryCommonSetting();
            back.Load(RegKey);
            Assert.Equal(InventoryUpdateFlags.InitByManualDealUpdate, back.UpdateFlags);
            Assert.Equal(OrderEType.Exit, back.InventoryExitType);
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\FenviviaTests", false);
        }
    }
}
