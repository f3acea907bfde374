/*
 * Restarts a present USB serial-port device chosen by its COM name. SetDeviceState enumerates
 * present devices through SetupAPI and keeps those whose class starts with "PORT" and whose
 * description starts with "USB". It reads the port name out of each friendly name and compares it
 * with the requested one. The first match is passed, with the open device-information set, to
 * ResetDevices, which asks the class installer to apply a property change and so restart the
 * device. False means the set could not be built, no device matched, or the restart failed.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Management;
using Microsoft.Win32.SafeHandles;

namespace VelroMex
{
    internal sealed class HH_Lib
    {
        // defined version
        private Version m_Version = new Version(1, 0, 0);

        internal bool SetDeviceState(string Comport)
        {
            // Both prefixes are matched ignoring case, so a class named "Ports" qualifies.
            const string cPort = "PORT";
            const string cUsb = "USB";

            try
            {
                bool blResult = false;

                //heterogeneous enumeration
                Guid gClass = Guid.Empty ;
                // An empty class GUID with DIGCF_ALLCLASSES returns devices of every setup class,
                // and DIGCF_PRESENT limits the set to attached devices. The returned handle owns
                // the list, which SetupDiDestroyDeviceInfoList releases before each normal return.
                IntPtr hDevInfo = Native.SetupDiGetClassDevs(ref gClass, 0, IntPtr.Zero, Native.DIGCF_ALLCLASSES | Native.DIGCF_PRESENT);

                // -1 is INVALID_HANDLE_VALUE, returned when the set cannot be built.
                if (hDevInfo.ToInt64() == -1)
                {
                    return false;
                }

                Native.SP_DEVINFO_DATA structDevInfoData = new Native.SP_DEVINFO_DATA();

                // SetupAPI rejects the structure unless cbSize equals the native SP_DEVINFO_DATA
                // size. That is a 16-byte GUID, two 4-byte fields and a pointer-sized reserved
                // field, padded to 32 bytes on 64-bit and 28 on 32-bit.
                if (IntPtr.Size == 8)
                {
                    // for 64 bit operating systems
                    structDevInfoData.cbSize = 32;
                }
                else if (IntPtr.Size == 4)
                {
                    // for 32 bit operating systems
                    structDevInfoData.cbSize = 28;
                }
                
                structDevInfoData.devInst = 0;
                structDevInfoData.classGuid = Guid.Empty;
                structDevInfoData.reserved = 0;

                uint i;
                StringBuilder sFriendlyName = new StringBuilder("");
                // The 1000-character capacity matches the buffer size passed to every property
                // read, and the builders are reused for each device.
                sFriendlyName.Capacity = 1000;
                StringBuilder sDeviceDesc = new StringBuilder("");
                sDeviceDesc.Capacity = 1000;
                StringBuilder sClass = new StringBuilder("");
                sClass.Capacity = 1000;

                i = 0;
                
                // Walks the set by index from 0, and the call returns false once the index passes
                // the last device.
                while (Native.SetupDiEnumDeviceInfo(hDevInfo, i, ref structDevInfoData))
                {
                    // A failed read leaves the buffer empty, not holding the last device's value.
                    // The empty check below decides whether the device is skipped.
                    if (!Native.SetupDiGetDeviceRegistryProperty(hDevInfo, structDevInfoData, Native.RegPropertyType.SPDRP_CLASS, 0, sClass, 1000, IntPtr.Zero))
                    {
                        sClass.Length = 0;
                    }

                    if (!string.IsNullOrEmpty(sClass.ToString()))
                    {
                        if (sClass.ToString().ToUpper().StartsWith(cPort))
                        {
                            if (!Native.SetupDiGetDeviceRegistryProperty(hDevInfo, structDevInfoData, Native.RegPropertyType.SPDRP_FRIENDLYNAME, 0, sFriendlyName, 1000, IntPtr.Zero))
                            {
                                sFriendlyName.Length = 0;
                            }

                            if (!Native.SetupDiGetDeviceRegistryProperty(hDevInfo, structDevInfoData, Native.RegPropertyType.SPDRP_DEVICEDESC, 0, sDeviceDesc, 1000, IntPtr.Zero))
                            {
                                sDeviceDesc.Length = 0;
                            }

                            if (!string.IsNullOrEmpty(sDeviceDesc.ToString()) && !string.IsNullOrEmpty(sFriendlyName.ToString()))
                            {
                                // The device description must begin with "USB".
                                if (sDeviceDesc.ToString().ToUpper().StartsWith(cUsb))
                                {
                                    string sCom = string.Empty;

                                    // The last "Com" is taken, so a word such as "Communications"
                                    // before the port name is passed over.
                                    int nIndexOfCom = sFriendlyName.ToString().LastIndexOf("Com", StringComparison.OrdinalIgnoreCase);
                                    // A friendly name whose only "Com" is at index 0 is never
                                    // matched, because the index has to be greater than 0.
                                    if (nIndexOfCom > 0)
                                    {
                                        // Takes everything from "Com" up to, but not including,
                                        // the last character, which strips a closing bracket. For
                                        // "USB Serial Port (COM3)" the index is 17 and the length
                                        // 22, so 4 characters give "COM3".
                                        sCom = sFriendlyName.ToString().Substring(nIndexOfCom, sFriendlyName.Length - nIndexOfCom - 1);
                                    }

                                    if (!string.IsNullOrEmpty(sCom))
                                    {
                                        // The comparison ignores case, so "com3" finds "COM3".
                                        if (sCom.ToUpper() == Comport.ToUpper())
                                        {
                                            // Only the first matching device is restarted, and the
                                            // remaining devices are not examined.
                                            blResult = ResetDevices(hDevInfo, structDevInfoData);
                                            Native.SetupDiDestroyDeviceInfoList(hDevInfo);
                                            return blResult;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    ++i;
                }

                Native.SetupDiDestroyDeviceInfoList(hDevInfo);

                return blResult;
            }
            catch (Exception ex)
            {
                // Any exception from enumeration or restart is rethrown with this message, with
                // the original as its inner exception.
                throw new Exception("Failed to enumerate device tree!", ex);
            }

        }

        /// <summary>
        /// Installs property-change parameters for one device of the open set, then runs its class
        /// installer with DIF_PROPERTYCHANGE. Returns true only when both calls succeed.
        /// </summary>
        private bool ResetDevices(IntPtr hDevInfo, Native.SP_DEVINFO_DATA devInfoData)
        {
            // possible choices for DiFunction: DIF_PROPERTYCHANGE, DIF_REMOVE, DIF_INSTALLDEVICE, DIF_ENABLECLASS, DIF_DISABLECLASS

            //use 'DIF_PROPERTYCHANGE' of 'SP_PROPCHANGE_PARAMS' and set 'StateChange' to enable, disable, restart, stop, etc.

            Native.SP_PROPCHANGE_PARAMS ppStruct = new Native.SP_PROPCHANGE_PARAMS();
            // This is the size of the header alone; the full parameter structure's size is passed
            // separately to SetupDiSetClassInstallParams.
            ppStruct.ClassInstallHeader.cbSize = Marshal.SizeOf(typeof(Native.SP_CLASSINSTALL_HEADER));
            ppStruct.ClassInstallHeader.InstallFunction = Native.DIF_PROPERTYCHANGE;
            // restart the device (DICS_PROPCHANGE)
            ppStruct.StateChange = 3;
            // configuration specific scope (DICS_FLAG_CONFIGSPECIFIC)
            ppStruct.Scope = 2;
            ppStruct.HwProfile = 0;

            int iPropChangeParamsSize = Marshal.SizeOf(ppStruct);
            // The native calls take pointers, so both structures are copied into unmanaged memory,
            // and the finally block frees both blocks.
            IntPtr ptrPP = Marshal.AllocHGlobal(iPropChangeParamsSize);
            Marshal.StructureToPtr(ppStruct, ptrPP, false);

            int iDevInfoDataSize = Marshal.SizeOf(devInfoData);
            IntPtr ptrDIDS = Marshal.AllocHGlobal(iDevInfoDataSize);
            Marshal.StructureToPtr(devInfoData, ptrDIDS, false);

            try
            {
                //configurate required parameters
                bool bRet1 = Native.SetupDiSetClassInstallParams(hDevInfo, ptrDIDS, ptrPP, Marshal.SizeOf(typeof(Native.SP_PROPCHANGE_PARAMS)));

                //call SetupDiCallClassInstaller by passing only the DIF code.
                bool bRet2 = Native.SetupDiCallClassInstaller(Native.DIF_PROPERTYCHANGE, hDevInfo, ptrDIDS);

                if (bRet1 && bRet2)
                    return true;
                else
                    return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrDIDS);
                Marshal.FreeHGlobal(ptrPP);
            }

        }

    }
}
