using System.Collections.Generic;
using CallerIdDevice;
using VelroMex;
using Xunit;

public class ModemTests
{
    [Fact]
    public void AutoConnect_finds_the_box()
    {
        using Box box = new Box();
        Modem modem = new Modem(box.PortName);
        List<int> tries = new List<int>();
        int connects = 0;
        modem.Standby += tries.Add;
        modem.Connect += () => connects++;

        Assert.True(modem.AutoConnect());
        Assert.Equal(new[] { 1 }, tries);
        Assert.Equal(1, connects);
        Assert.Equal(box.PortName, modem.Port);
        Assert.Equal(9600, modem.Baudrate);
        Assert.Equal(4, modem.LineCount);
        Assert.Equal(1, modem.Try_Number);
        modem.Dispose();
    }

    [Fact]
    public void AutoConnect_gives_up_after_three_tries()
    {
        Modem modem = new Modem("/dev/no-such-port");
        List<int> tries = new List<int>();
        int connects = 0;
        modem.Standby += tries.Add;
        modem.Connect += () => connects++;

        Assert.False(modem.AutoConnect());
        Assert.Equal(new[] { 1, 2, 3 }, tries);
        Assert.Equal(0, connects);
    }

    [Fact]
    public void closeport_closes_the_open_port_once()
    {
        using Box box = new Box();
        Modem modem = new Modem(box.PortName);
        int disconnects = 0;
        modem.DisConnect += () => disconnects++;
        Assert.True(modem.AutoConnect());

        Assert.True(modem.closeport());
        Assert.Equal(1, disconnects);
        Assert.False(modem.closeport());
        Assert.Equal(1, disconnects);
    }
}
