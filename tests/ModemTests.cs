using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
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

    static Calllog Next(BlockingCollection<Calllog> calls)
    {
        Assert.True(calls.TryTake(out Calllog calllog, TimeSpan.FromSeconds(5)));
        return calllog;
    }

    [Fact]
    public void Call_records_become_Calllogs()
    {
        using Box box = new Box();
        Modem modem = new Modem(box.PortName);
        BlockingCollection<Calllog> calls = new BlockingCollection<Calllog>();
        modem.DataReceive += calls.Add;
        Assert.True(modem.AutoConnect());

        box.Send("2,Ringing,RingsCount=1,CallerID=02188776655");
        Calllog ringing = Next(calls);
        Assert.Equal((2, "Ringing", "02188776655", "1", false), (ringing.LineNumber, ringing.Status, ringing.Number, ringing.Rings, ringing.USE));
        DateTime today = DateTime.Today;
        PersianCalendar persian = new PersianCalendar();
        Assert.Equal(today.ToString("yyyy'/'MM'/'dd"), ringing.Date);
        Assert.Equal($"{persian.GetYear(today)}/{persian.GetMonth(today):00}/{persian.GetDayOfMonth(today):00}", ringing.PersianDate);

        box.Send("3,Off-hook,Dialed=09121234567");
        Calllog dialed = Next(calls);
        Assert.Equal((3, "Calling", "09121234567", true, true, false), (dialed.LineNumber, dialed.Status, dialed.DialNumber, dialed.USE, dialed.Hookoff, dialed.Hookon));

        box.Send("2,On-hook,Duration=35");
        Calllog hungUp = Next(calls);
        Assert.Equal((2, "Idle", 35, false, false, true), (hungUp.LineNumber, hungUp.Status, hungUp.Duration, hungUp.USE, hungUp.Hookoff, hungUp.Hookon));

        box.Send("9,Ringing");
        box.Send("1,Off-hook");
        Calllog next = Next(calls);
        Assert.Equal((1, "Busy"), (next.LineNumber, next.Status));
        modem.Dispose();
    }

    [Fact]
    public void SetRawData_passes_the_raw_text_through_Data()
    {
        using Box box = new Box();
        Modem modem = new Modem(box.PortName);
        BlockingCollection<Calllog> calls = new BlockingCollection<Calllog>();
        List<string> data = new List<string>();
        modem.DataReceive += calls.Add;
        modem.Data += data.Add;
        Assert.True(modem.AutoConnect());

        modem.SetRawData(true);
        box.Send("1,Ringing");
        Next(calls);
        Assert.Equal("1,RingingEEE", string.Concat(data));

        modem.SetRawData(false);
        box.Send("1,Off-hook");
        Next(calls);
        Assert.Equal("1,RingingEEE", string.Concat(data));
        modem.Dispose();
    }
}
