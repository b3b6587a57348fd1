using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Text;
using SecuComp;
using Xunit;

public class SecuCompSignerTests
{
    // The SecuComp_x64 stand-in (stubs/Native) holds a test certificate whose CN is this user id,
    // its key opened by the same text as PIN, as DigSgn and the broker login pass them.
    const string User = "A123456789";

    [Fact]
    public void SignPKCS7_SignatureVerifiesAgainstThePlaintext()
    {
        string text = "Chg:3,TXFL6,8888-1234567,A0001,K1";
        var r = new SecuCompSigner("YOUR_ORG_ID", "ENTRUST").SignPKCS7(User, User, text, 12);
        Assert.Equal("000000", r.ErrCode);
        var cms = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(text)), true);
        cms.Decode(Convert.FromBase64String(r.Signature));
        cms.CheckSignature(true);
        Assert.Equal(r.CertBase64, Convert.ToBase64String(cms.SignerInfos[0].Certificate.RawData));
        var other = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(text + "0")), true);
        other.Decode(Convert.FromBase64String(r.Signature));
        Assert.ThrowsAny<CryptographicException>(() => other.CheckSignature(true));
    }

    [Fact]
    public void SelectCert_WithWrongPin_ReadsTheErrorReply()
    {
        var r = new SecuCompSigner("YOUR_ORG_ID", "ENTRUST").SelectCert(User, "not the PIN");
        Assert.NotEqual("000000", r.ErrCode);
        Assert.False(string.IsNullOrEmpty(r.ErrMsg));
        Assert.Null(r.CN);
    }
}
