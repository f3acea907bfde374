using System;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.InteropServices;

namespace VelroMex
{
    /// <summary>
    /// Finds the caller-ID box on a serial port, keeps that port open and raises the events of
    /// InterfacePattern for it.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(InterfacePattern))]
    [ProgId("LorrafenSerial.Modem")]
    public class Modem : InterfacePattern
    {
        public event onConnect Connect;
        public event onDisConnect DisConnect;
        public event onStandby Standby;
        public event onDataReceived DataReceive;
        public event onData Data;

        /// <summary>
        /// The ports to scan. Empty means the ports SerialPort.GetPortNames() lists.
        /// </summary>
        protected string[] ports;
        protected SerialPort serialPort;
        protected int[] baudrates = { 9600, 19200, 38400, 57600, 115200 };
        protected int baudrate;
        protected string port = string.Empty;
        protected int lineCount;
        protected bool rawdata = false;
        protected int tryNumber;
        /// <summary>
        /// What the box has sent after the last whole record.
        /// </summary>
        protected string received = string.Empty;

        /// <summary>
        /// Scans the ports of this machine, as SerialPort.GetPortNames() lists them.
        /// </summary>
        public Modem()
            : this(new string[0])
        {
        }

        /// <summary>
        /// Scans the given ports; none scans the ports of this machine.
        /// </summary>
        public Modem(params string[] Ports)
        {
            ports = Ports;
        }

        public int LineCount
        {
            get { return lineCount; }
        }

        public int[] Baudrates
        {
            get { return baudrates; }
        }

        public int Baudrate
        {
            get { return baudrate; }
        }

        public string Port
        {
            get { return port; }
        }

        public bool Rawdata
        {
            get { return rawdata; }
        }

        public int Try_Number
        {
            get { return tryNumber; }
        }

        /// <summary>
        /// Up to 3 tries over every port and rate. The first port that answers the request for
        /// the line states stays open. After a failed try each port's USB adapter is restarted.
        /// </summary>
        public bool AutoConnect()
        {
            string[] names = ports.Length > 0 ? ports : SerialPort.GetPortNames();
            for (int tries = 1; tries <= 3; tries++)
            {
                tryNumber = tries;
                ((InterfacePattern)this).Standby(tries);
                foreach (string name in names)
                {
                    foreach (int rate in baudrates)
                    {
                        if (OpenBox(name, rate))
                        {
                            ((InterfacePattern)this).Connect();
                            return true;
                        }
                    }
                }

                if (tries == 3)
                    break;
                foreach (string name in names)
                {
                    try
                    {
                        new HH_Lib().SetDeviceState(name);
                    }
                    catch (Exception)
                    {
                        // SetupAPI is missing: the scan goes on.
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Opens the port (8N1), writes the request (an empty record) and waits half a second for
        /// the state of each line. Keeps the port open only when every state is one of
        /// clsDefinition.callStatus.
        /// </summary>
        protected bool OpenBox(string name, int rate)
        {
            SerialPort sp = new SerialPort(name, rate, Parity.None, 8, StopBits.One);
            try
            {
                sp.ReadTimeout = 500;
                sp.Open();
                sp.Write(clsDefinition.ENDString);
                string[] states = sp.ReadTo(clsDefinition.ENDString).Split(',');
                string[] known = clsDefinition.callStatus.Split(',');
                if (Array.TrueForAll(states, s => Array.IndexOf(known, s) >= 0))
                {
                    serialPort = sp;
                    port = name;
                    baudrate = rate;
                    lineCount = states.Length;
                    received = string.Empty;
                    sp.DataReceived += port_DataReceived;
                    return true;
                }
            }
            catch (Exception)
            {
                // The port can't be opened or gave no answer.
            }
            sp.Dispose();
            return false;
        }

        /// <summary>
        /// Cuts what the box sends, in whatever chunks it arrives, into records at each
        /// clsDefinition.ENDString and raises DataReceive for each call record. While Rawdata is
        /// true each text is raised through Data as it arrives.
        /// </summary>
        protected void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            string text;
            try
            {
                text = ((SerialPort)sender).ReadExisting();
            }
            catch (InvalidOperationException)
            {
                // closeport closed the port meanwhile.
                return;
            }
            if (rawdata)
                ((InterfacePattern)this).Data(text);

            received += text;
            int end;
            while ((end = received.IndexOf(clsDefinition.ENDString)) >= 0)
            {
                Calllog calllog = ReadRecord(received.Substring(0, end));
                received = received.Substring(end + clsDefinition.ENDString.Length);
                if (calllog != null)
                    ((InterfacePattern)this).DataReceive(calllog);
            }
        }

        /// <summary>
        /// Makes a Calllog of a call record: the line number, then comma-separated items, each an
        /// event word or Key=value. Returns null when the first field is not a line number from 1
        /// to LineCount.
        /// </summary>
        protected Calllog ReadRecord(string record)
        {
            string[] items = record.Split(',');
            int line;
            if (!int.TryParse(items[0], out line) || line < 1 || line > lineCount)
                return null;

            // Idle, Busy, Ringing, Calling
            string[] status = clsDefinition.callStatus.Split(',');
            DateTime now = DateTime.Now;
            PersianCalendar persian = new PersianCalendar();
            Calllog calllog = new Calllog();
            calllog.LineNumber = line;
            calllog.Date = now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            calllog.Time = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            calllog.PersianDate = string.Format(CultureInfo.InvariantCulture, "{0:0000}/{1:00}/{2:00}",
                persian.GetYear(now), persian.GetMonth(now), persian.GetDayOfMonth(now));

            for (int i = 1; i < items.Length; i++)
            {
                int equals = items[i].IndexOf('=');
                string key = equals < 0 ? items[i] : items[i].Substring(0, equals);
                string value = equals < 0 ? string.Empty : items[i].Substring(equals + 1);
                switch (key)
                {
                    case clsDefinition.Ringing:
                        calllog.Status = status[2];
                        break;
                    case clsDefinition.HookOff:
                        calllog.Hookoff = true;
                        calllog.Hookon = false;
                        calllog.USE = true;
                        calllog.Status = status[1];
                        break;
                    case clsDefinition.HookOn:
                        calllog.Hookon = true;
                        calllog.Hookoff = false;
                        calllog.USE = false;
                        calllog.Status = status[0];
                        break;
                    case clsDefinition.Dialling:
                        calllog.DialNumber = value;
                        calllog.USE = true;
                        calllog.Status = status[3];
                        break;
                    case clsDefinition.RingingCount:
                        calllog.Rings = value;
                        break;
                    case clsDefinition.CallerID:
                        calllog.Number = value;
                        break;
                    case clsDefinition.callTime:
                        int seconds;
                        int.TryParse(value, out seconds);
                        calllog.Duration = seconds;
                        break;
                }
            }
            return calllog;
        }

        public void SetRawData(bool param)
        {
            rawdata = param;
        }

        /// <summary>
        /// Closes the open port. Returns false when no port is open.
        /// </summary>
        public bool closeport()
        {
            if (serialPort == null)
                return false;
            serialPort.Close();
            serialPort = null;
            ((InterfacePattern)this).DisConnect();
            return true;
        }

        public void Dispose()
        {
            closeport();
        }

        void InterfacePattern.Connect()
        {
            Connect?.Invoke();
        }

        void InterfacePattern.DisConnect()
        {
            DisConnect?.Invoke();
        }

        void InterfacePattern.Standby(int trynumber)
        {
            Standby?.Invoke(trynumber);
        }

        void InterfacePattern.DataReceive(Calllog Calllogobject)
        {
            DataReceive?.Invoke(Calllogobject);
        }

        void InterfacePattern.Data(string Datastr)
        {
            Data?.Invoke(Datastr);
        }
    }
}
