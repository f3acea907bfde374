/*
 * Holds the details of a single call record and exposes them to COM clients. The record covers
 * dates, time, numbers, line, rings, duration, hook flags and status. Every value is readable from
 * outside, but only code in the same assembly can fill it in, except Status. A fresh record has
 * empty strings, zero line and duration, hook-off set, hook-on cleared and status "Idle".
 */
using System;
using System.Runtime.InteropServices;

namespace VelroMex
{
    /// <summary>
    /// AutoDual generates a dual class interface so COM callers can bind early or late, and
    /// ComSourceInterfaces names the interface raised as COM events.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComSourceInterfaces(typeof(Callloginterface))]
    [ProgId("LorrafenSerial.Callog")]
    public class Calllog : Callloginterface
    {
        protected string date = string.Empty;
        protected string persianDate = string.Empty;
        protected string time = string.Empty;
        protected string number = string.Empty;
        protected string dialNumber = string.Empty;
        protected int lineNumber;
        protected string rings = string.Empty;
        protected bool use = false;
        protected int duration = 0;
        /// <summary>
        /// These two flags are independent fields with separate setters, so nothing here keeps them
        /// opposite once either is assigned.
        /// </summary>
        protected bool hookoff = true;
        protected bool hookon = false;
        protected string callStatus = "Idle";

        public string PersianDate
        {
            get { return persianDate; }
            internal set { persianDate = value; }
        }

        public string Date
        {
            get { return date; }
            internal set { date = value; }
        }

        public string Time
        {
            get { return time; }
            internal set { time = value; }
        }

        public string Number
        {
            get { return number; }
            internal set { number = value; }
        }

        public string DialNumber
        {
            get { return dialNumber; }
            internal set { dialNumber = value; }
        }

        public int LineNumber
        {
            get { return lineNumber; }
            internal set { lineNumber = value; }
        }

        public string Rings
        {
            get { return rings; }
            internal set { rings = value; }
        }
        public int Duration
        {
            get { return duration; }
            internal set { duration = value; }
        }

        public bool USE
        {
            get { return use; }
            internal set { use = value; }
        }

        public bool Hookoff
        {
            get { return hookoff; }
            internal set { hookoff = value; }
        }

        public bool Hookon
        {
            get { return hookon; }
            internal set { hookon = value; }
        }

        /// <summary>
        /// Unlike the other properties, the setter is public, so code outside the assembly and COM
        /// clients can overwrite the status.
        /// </summary>
        public string Status
        {
            get { return callStatus; }
            set { callStatus = value; }
        }

    }
}
