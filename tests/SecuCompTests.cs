using System.Collections.Generic;
using SecuComp;
using Xunit;

public class SecuCompTests
{
    [Fact]
    public void BuildFilterString_JoinsGroupsBetweenSlashes()
    {
        var f1 = new Dictionary<ESecuCompFilterType, string> { { ESecuCompFilterType.S_CN, "abc" }, { ESecuCompFilterType.S_O, "x" } };
        var f2 = new Dictionary<ESecuCompFilterType, string> { { ESecuCompFilterType.I_C, "TW" } };
        // Each group sits between double slashes with its pairs comma-joined in insertion order;
        // no groups at all gives an empty string.
        Assert.Equal("//S_CN=abc,S_O=x//I_C=TW//", SecuComp.SecuComp.BuildFilterString(f1, f2));
        Assert.Equal("", SecuComp.SecuComp.BuildFilterString());
    }
}
