using Fenvivia;
using Xunit;

public class SymbolGroupPanelTests
{
    [Fact]
    public void EditedGroup_KeepsSymbolMarketQtyAndMultiple()
    {
        SymbolMarketManager.AddMarket("TGX", "TG", "測試群組市場", SymbolMarketFlags.AllowGroupOrder, -1, "");
        var mods = new SymbolGroupMods();
        mods.Fetch("g").SymbolBuy.PersistentString = "TXF,2,TGX,1.5";
        mods.Fetch("g").SymbolSell.PersistentString = "MXF,3,TGX,1,80,0,2";

        // Loads the group into the two symbol grids, then saves it back from them.
        var panel = new SymbolGroupPanel();
        panel.AttachTo(mods);
        SymbolGroup saved = panel.SaveCurrentSetting();

        // The buy string lacks the last three fields, so saving fills them in as 100,0,2. The sell
        // string's explicit 80,0,2 comes back unchanged.
        Assert.Equal("TXF,2,TGX,1.5,100,0,2", saved.SymbolBuy.PersistentString);
        Assert.Equal("MXF,3,TGX,1,80,0,2", saved.SymbolSell.PersistentString);
    }
}
