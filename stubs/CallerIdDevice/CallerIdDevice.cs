// Stand-in for the multi-line caller-ID box, which this machine lacks. It serves a pseudo-terminal
// as the box's serial port: it answers each request (an empty record, "EEE") with the states of
// its lines, and sends each line of its standard input as one record, adding "EEE".
// Run: dotnet run --project stubs/CallerIdDevice [lines]; it prints the port to give the library.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CallerIdDevice
{
    public sealed class Box : IDisposable
    {
        const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800;
        const string End = "EEE";

        readonly int master, slave;
        readonly string[] states;
        readonly Thread server;
        volatile bool stopped;

        /// <summary>The pseudo-terminal that the library opens as the box's serial port.</summary>
        public string PortName { get; }

        public Box(int lines = 4)
        {
            master = posix_openpt(O_RDWR | O_NOCTTY | O_NONBLOCK);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
                throw new IOException("no pseudo-terminal");
            PortName = Marshal.PtrToStringAnsi(ptsname(master));
            // Held open so the port stays up while the library has it closed; raw like a serial line.
            slave = open(PortName, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0, termios);
            states = new string[lines];
            Array.Fill(states, "Idle");
            server = new Thread(Serve) { IsBackground = true };
            server.Start();
        }

        /// <summary>Sends one record, adding EEE, and keeps the state of its line.</summary>
        public void Send(string record)
        {
            string[] items = record.Split(',');
            lock (states)
            {
                if (int.TryParse(items[0], out int line) && line >= 1 && line <= states.Length)
                    foreach (string item in items)
                        if (item == "Ringing") states[line - 1] = "Ringing";
                        else if (item == "Off-hook") states[line - 1] = "Busy";
                        else if (item.StartsWith("Dialed=")) states[line - 1] = "Calling";
                        else if (item == "On-hook") states[line - 1] = "Idle";
                byte[] bytes = Encoding.ASCII.GetBytes(record + End);
                write(master, bytes, bytes.Length);
            }
        }

        // Reads what the library writes and answers each request with the line states.
        void Serve()
        {
            byte[] buffer = new byte[256];
            string text = string.Empty;
            while (!stopped)
            {
                int n = (int)read(master, buffer, buffer.Length);
                if (n <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                text += Encoding.ASCII.GetString(buffer, 0, n);
                int end;
                while ((end = text.IndexOf(End)) >= 0)
                {
                    if (end == 0)
                        lock (states)
                            Send(string.Join(",", states));
                    text = text.Substring(end + End.Length);
                }
            }
        }

        public void Dispose()
        {
            stopped = true;
            server.Join();
            close(slave);
            close(master);
        }

        static void Main(string[] args)
        {
            using Box box = new Box(args.Length > 0 ? int.Parse(args[0]) : 4);
            Console.WriteLine(box.PortName);
            string line;
            while ((line = Console.ReadLine()) != null)
                box.Send(line);
            Thread.Sleep(Timeout.Infinite);
        }

        [DllImport("libc")] static extern int posix_openpt(int flags);
        [DllImport("libc")] static extern int grantpt(int fd);
        [DllImport("libc")] static extern int unlockpt(int fd);
        [DllImport("libc")] static extern IntPtr ptsname(int fd);
        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern nint read(int fd, byte[] buffer, nint count);
        [DllImport("libc")] static extern nint write(int fd, byte[] buffer, nint count);
        [DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] static extern int tcsetattr(int fd, int action, byte[] termios);
    }
}
