using Fenvivia;
using Xunit;

public class BrokerApiSendingOrdersTests
{
    [Fact]
    public void AckTakesTheOrderOnceAndEmptiesTheList()
    {
        var sending = new BrokerApiSendingOrders<uint, string>();
        sending.AddBrokerOrder(5u, "new");
        sending.AddBrokerOrder(6u, "cancel");

        Assert.Equal("new", sending.TryGetBrokerOrderAndRemove(5u));
        // A second take of the same key gives null, so each order is handed over only once.
        Assert.Null(sending.TryGetBrokerOrderAndRemove(5u));
        Assert.False(sending.IsEmpty);
        Assert.Equal("cancel", sending.TryGetBrokerOrderAndRemove(6u));
        Assert.True(sending.IsEmpty);
    }
}
