// Finds the caller-ID box and prints what it reports: dotnet run --project example -- [--raw] [port...]
using System;
using System.Linq;
using VelroMex;

bool raw = args.Contains("--raw");
Modem modem = new Modem(args.Where(a => a != "--raw").ToArray());
modem.Standby += trynumber => Console.WriteLine($"Standby: try {trynumber}");
modem.Connect += () => Console.WriteLine($"Connect: {modem.Port} at {modem.Baudrate}, {modem.LineCount} lines");
modem.DisConnect += () => Console.WriteLine("DisConnect");
modem.DataReceive += c => Console.WriteLine($"Calllog: line {c.LineNumber}, status {c.Status}, number {c.Number}, "
    + $"dialed {c.DialNumber}, rings {c.Rings}, duration {c.Duration}, use {c.USE}, hookoff {c.Hookoff}, "
    + $"hookon {c.Hookon}, date {c.Date}, persian date {c.PersianDate}, time {c.Time}");
modem.Data += text => Console.WriteLine($"Data: {text}");
if (raw)
    modem.SetRawData(true);

if (!modem.AutoConnect())
{
    Console.WriteLine("No caller-ID box answered.");
    return 1;
}
while (Console.ReadLine() != null)
{
}
modem.closeport();
return 0;
