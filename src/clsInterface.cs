using System;
using System.Runtime.InteropServices;

namespace VelroMex
{
    #region interface Caller id information

    /// <summary>
    /// Caller id information
    /// </summary>
    [GuidAttribute("1A585C4D-3371-48dc-AF8A-AFFECC1B0917")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Callloginterface
    {
        /// <summary>
        /// Receive Persian Date 
        /// </summary>
        [DispId(1)]
        string PersianDate
        {
            // Clients reach this IDispatch-only interface by DispId. Changing or reusing a DispId
            // breaks clients that are already compiled against it.
            get;
        }
        /// <summary>
        /// Receive DateTime 
        /// </summary>
        [DispId(2)]
        string Date
        {
            get;
        }
        /// <summary>
        /// Receive Time 
        /// </summary>
        [DispId(3)]
        string Time
        {
            get;
        }
        /// <summary>
        /// Receive Phone Number 
        /// </summary>
        [DispId(4)]
        string Number
        {
            get;
        }
        /// <summary>
        /// Receive Dialling Number 
        /// </summary>
        [DispId(5)]
        string DialNumber
        {
            get;
        }
        /// <summary>
        /// Receive Port Dialling 
        /// </summary>
        [DispId(6)]
        int LineNumber
        {
            // LineNumber is the only numeric member here. Rings is a string.
            get;
        }
        /// <summary>
        /// Receive Ring count
        /// </summary>
        [DispId(7)]
        string Rings
        {
            get;
        }
        /// <summary>
        /// True when Port is Busy
        /// </summary>
        [DispId(8)]
        bool USE
        {
            get;
        }
        /// <summary>
        /// Receive Hook Off Total Time OR Phone Line State 
        /// </summary>
        [DispId(9)]
        bool Hookoff
        {
            // Hookoff and Hookon are separate flags, so callers read each one independently.
            get;
        }
        /// <summary>
        /// Receive Hook On Total Time OR Phone Line State 
        /// </summary>
        [DispId(10)]
        bool Hookon
        {
            get;
        }
    }
    #endregion

    #region Delegate  Events 
    /// <summary>
    /// Connect Modem
    /// </summary>
    public delegate void onConnect();
    /// <summary>
    /// DisConnect Modem
    /// </summary>
    public delegate void onDisConnect();
    /// <summary>
    /// Invites recipients
    /// </summary>
    /// <param name="trynumber">Number of tries</param>
    public delegate void onStandby(int trynumber);
    /// <summary>
    /// Callerid Data
    /// </summary>
    /// <param name="Datastr">Number string</param>
    public delegate void onData(string Datastr);
    /// <summary>
    /// Get Callerid
    /// </summary>
    /// <param name="Calllogobject">Information callerid</param>
    public delegate void onDataReceived(Calllog Calllogobject);

    #endregion
    #region interface comport and modem
    /// <summary>
    /// modem and port interface
    /// </summary>
    [GuidAttribute("13E941A6-5CF4-495b-A7B1-F7411E5C695C")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface InterfacePattern
    {
        /// <summary>
        /// Number ports FXO
        /// </summary>
        [DispId(101)]
        int LineCount
        {
            // Properties use DispIds 101–108, methods use 1010–1013, and the event-style methods
            // use 1021–1025. Keep these ranges apart when adding members.
            get;
        }
        /// <summary>
        /// Buad rates port
        /// </summary>
        [DispId(104)]
        int[] Baudrates
        {
            // Over COM this array reaches clients as a SAFEARRAY of integers.
            get;
        }
        /// <summary>
        /// Buad rate port
        /// </summary>
        [DispId(105)]
        int Baudrate
        {
            get;
        }
        /// <summary>
        /// Receive Port Serial
        /// </summary>
        [DispId(106)]
        string Port
        {
            get;
        }
        /// <summary>
        /// true equal RawData 
        /// </summary>
        [DispId(107)]
        bool Rawdata
        {
            // This property is read-only. SetRawData is the only member here that takes a new
            // value for it.
            get;
        }
        /// <summary>
        /// Receive Number of TRY
        /// </summary>
        [DispId(108)]
        int Try_Number
        {
            // Standby also receives a try count as its trynumber argument.
            get;
        }
        /// <summary>
        /// Auto ConnectModem
        /// </summary>
        [DispId(1010)]
        bool AutoConnect();
        /// <summary>
        /// Call SetRawData
        /// </summary>
        /// <param name="param">Set Raw Data ( true or false ) </param>
        [DispId(1011)]
        void SetRawData(bool param);
        /// <summary>
        /// DisConnectport
        /// </summary>
        [DispId(1012)]
        void Dispose();
        /// <summary>
        /// close Port
        /// </summary>
        /// <returns>close Port is successful</returns>
        [DispId(1013)]
        bool closeport();


        /// <summary>
        /// Connect Event 
        /// </summary>
        [DispId(1021)]
        void Connect();
        /// <summary>
        /// DisConnect Event 
        /// </summary>
        [DispId(1022)]
        void DisConnect();
        /// <summary>
        /// Invites recipients
        /// </summary>
        /// <param name="trynumber">Number of tries</param>
        [DispId(1023)]
        void Standby(int trynumber);
        /// <summary>
        /// Get Callerid
        /// </summary>
        /// <param name="Calllogobject">Information callerid</param>
        [DispId(1024)]
        void DataReceive(Calllog Calllogobject);
        /// <summary>
        /// true equal Rawdata run event
        /// </summary>
        /// <param name="Datastr">General Information modem and port</param>
        [DispId(1025)]
        void Data(string Datastr);
    }
    #endregion  
}
