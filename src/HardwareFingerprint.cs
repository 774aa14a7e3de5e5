/*
 * Derives integer machine identifiers from disk, system, processor and network properties through
 * WMI and the network interface list. Four hash methods fold a property's bytes into a weighted
 * sum on a fixed seed and keep the result in a static field, so later calls return the first value
 * without querying again. Three MachineId methods turn a WMI property of the first matching
 * instance into digits with GetAddressNum. They fall back to PnP devices and then to the creation
 * time of the user's Startup folder. These keep no cache and differ in trimming and in which
 * fallbacks may run.
 */
using System;
using System.Linq;
using System.Text;
using System.Management;
using System.Net.NetworkInformation;
using System.IO;

internal sealed class HardwareFingerprint
{
    /// <summary>
    /// Each field holds its hash once computed; -1 means not computed, and because only values
    /// above 0 count as cached, a result of 0 would be recomputed each call.
    /// </summary>
    private static int intDeviceID = -1;	//Device
    private static int intMachineID = -1;
    private static int intProcessorID = -1;	//CPU
    private static int intNetworkID = -1;	//Network card

    /// <summary>
    /// Hashes the volume serial of the given drive letter, or of the system drive when drive is
    /// null or empty; once a value is cached the argument is ignored.
    /// </summary>
    public static int VolumeSerialHash(string drive)
    {
        if (intDeviceID > 0)
        {//Machine already generated
            return intDeviceID;
        }

        if (drive == string.Empty || drive == null)
        {//Default is Windows system disk
            string theWindowsDirectory = Environment.SystemDirectory;
            if (theWindowsDirectory == null)
            {
                // Returns 100 without caching, so a later call queries again.
                return 100;
            }

            // The first character of a system directory such as C:\Windows\system32 is the letter
            // C, which the WMI path below completes as deviceid="C:".
            drive = theWindowsDirectory.Substring(0, 1);
        }

        ManagementObject theManagementObject = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");

        theManagementObject.Get();

        string theSerial = theManagementObject["volumeserialnumber"].ToString();

        int theResult = 123456;//Add a constant
        if (theSerial != null)
        {
            //Turn string into byte and add them
            byte[] theByte = System.Text.Encoding.ASCII.GetBytes(theSerial);
            // Each byte is weighted by a growing power of 12, so "AB" (65, 66) gives 123456 + 65*1
            // + 66*12 = 124313. 12^9 exceeds Int32.MaxValue, so in unchecked arithmetic the
            // weights from the tenth byte on are wrapped values.
            int theTime = 1;
            for (int i = 0; i < theByte.Length; i++)
            {
                theResult += theByte[i] * theTime;
                theTime *= 12;
            }
        }

        // Folds a negative wrapped sum to positive so the cache test above succeeds later;
        // Math.Abs throws OverflowException if the sum is exactly Int32.MinValue.
        theResult = Math.Abs(theResult);

        intDeviceID = theResult;

        return theResult;
    }

    /// <summary>
    /// Same weighting as VolumeSerialHash, applied to the SerialNumber values of every
    /// Win32_OperatingSystem instance concatenated in enumeration order.
    /// </summary>
    public static int WmiPropertyHash()
    {
        if (intMachineID > 0)
        {//Machine already generated
            return intMachineID;
        }

        ManagementObjectSearcher theSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");

        string theText = string.Empty;

        foreach (ManagementObject theObject in theSearcher.Get())
        {
            //Serial Number
            theText += theObject.GetPropertyValue("SerialNumber").ToString();
        }

        int theResult = 123456;//Add a constant

        if (theText != null)
        {
            //Turn string into byte and add them
            byte[] theByte = System.Text.Encoding.ASCII.GetBytes(theText);
            int theTime = 1;
            for (int i = 0; i < theByte.Length; i++)
            {
                theResult += theByte[i] * theTime;
                theTime *= 12;
            }
        }

        theResult = Math.Abs(theResult);

        intMachineID = theResult;

        return theResult;
    }

    /// <summary>
    /// Like WmiPropertyHash but over Win32_Processor instances and a property name obtained from
    /// StringResources. An instance whose read throws is logged and skipped, so only readable ones
    /// count. With none readable the text stays empty and the result is the seed 123456.
    /// </summary>
    public static int WmiPropertyHashTolerant()
    {
        if (intProcessorID > 0)
        {//Machine already generated
            return intProcessorID;
        }

        ManagementObjectSearcher theSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");

        string theText = string.Empty;

        foreach (ManagementObject theObject in theSearcher.Get())
        {
            try
            {
                theText += theObject.GetPropertyValue(StringResources.DecodeString(-1158620598)).ToString();
            }
            catch (Exception ex)
            {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158620545), ex);
            }
        }

        int theResult = 123456;//Add a constant

        if (theText != null)
        {
            //Turn string into byte and add them
            byte[] theByte = System.Text.Encoding.ASCII.GetBytes(theText);
            int theTime = 1;
            for (int i = 0; i < theByte.Length; i++)
            {
                theResult += theByte[i] * theTime;
                theTime *= 12;
            }
        }

        theResult = Math.Abs(theResult);

        intProcessorID = theResult;

        return theResult;
    }

    /// <summary>
    /// Sums the address bytes of each Ethernet-type interface on a seed of 100, the weight
    /// restarting at 1 per interface and growing by 16 per byte. One adapter with bytes 1, 2 gives
    /// 100 + 1 + 32 = 133; with no such adapter the result stays 100.
    /// </summary>
    internal static int MacAddressHash()
    {
        if (intNetworkID > 0)
        {//Already generated
            return intNetworkID;
        }

        NetworkInterface[] theInterfaces = NetworkInterface.GetAllNetworkInterfaces();
        int theResult = 100;

        //Try to create ID from the Ethernet(LAN) Card
        foreach (NetworkInterface theInterface in theInterfaces)
        {
            // Wireless, loopback and other types are left out, and since each interface adds its
            // own term, the order GetAllNetworkInterfaces returns them in does not change the sum.
            if (theInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                || theInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet3Megabit
                || theInterface.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx
                || theInterface.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT
                || theInterface.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
            {
                PhysicalAddress theAddress = theInterface.GetPhysicalAddress();

                if (theAddress.GetAddressBytes() != null)
                {
                    int theTime = 1;
                    foreach (byte theByte in theAddress.GetAddressBytes())
                    {
                        theResult += theTime * theByte;
                        theTime *= 16;
                    }
                }
            }
        }

        theResult = Math.Abs(theResult);

        intNetworkID = theResult;

        return theResult;
    }

    /// <summary>
    /// Runs a WMI query obtained from StringResources and converts the named property of the first
    /// instance that has it. If none has it, Win32_PnPEntity devices are tried the same way. A
    /// result of 0 then falls back to the Startup folder's creation time.
    /// </summary>
    internal static int MachineIdByCreationTime()
    {
        int machineIDNew = 0;
        ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringResources.DecodeString(-1158620656));

        string wmiAddress;
        DirectoryInfo dirInfo;
        long dirTicks;

        try
        {
            bool fFound = false;

            foreach (ManagementObject result in searcher.Get())
            {
                Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158620620), new object[0]);

                object address = null;

                try
                {
                    address = result.GetPropertyValue(StringResources.DecodeString(-1158620598));
                }
                catch (Exception exc)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620637), new object[] { exc.Message });
                }

                // The first instance with a non-null value decides the id; break stops the scan,
                // so later instances never affect it.
                if (address != null)
                {
                    machineIDNew = GetAddressNum(address.ToString());
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620626), new object[] { address.ToString() });
                    fFound = true;
                    break;
                }
            }

            if (!fFound)
            {
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");

                foreach (ManagementObject result in searcher.Get())
                {
                    Diagnostics.Log(TraceCategory.Info, "Found a Win32_PnPEntity.", new object[0]);

                    object address = null;

                    try
                    {
                        address = result.GetPropertyValue(StringResources.DecodeString(-1158620598));
                    }
                    catch (Exception exc)
                    {
                        Diagnostics.Log(TraceCategory.Error, "Attempt to retrieve address from Win32_PnPEntity failed: {0}", new object[] { exc.Message });
                    }

                    if (address != null)
                    {
                        machineIDNew = GetAddressNum(address.ToString());
                        break;
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // Exceptions from the searchers or from GetAddressNum's Int32.Parse land here before
            // machineIDNew is assigned, leaving it 0 so the folder fallback below runs.
            Diagnostics.LogException(exc);
        }

        if (machineIDNew == 0)
        {
            wmiAddress = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
            if (!string.IsNullOrEmpty(wmiAddress) && System.IO.Directory.Exists(wmiAddress))
            {
                dirInfo = new DirectoryInfo(wmiAddress);
                dirTicks = dirInfo.CreationTimeUtc.Ticks;
                // Halves the tick count until it fits an int; a value near 6.3e17 needs 29
                // halvings and ends between 2^30 and 2^31, so the fallback id is not 0.
                while (dirTicks > Int32.MaxValue)
                {
                    dirTicks = dirTicks / 2;
                }
                machineIDNew = (int)dirTicks;
            }
        }

        return machineIDNew;
    }

    /// <summary>
    /// Same lookup as MachineIdByCreationTime, but the property text is trimmed and a marker string
    /// from StringResources is stripped repeatedly from both ends before GetAddressNum. Each match
    /// removes two characters from that end.
    /// </summary>
    internal static int MachineIdByTrimmedCreationTime()
    {
        int machineIDNew = 0;
        ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringResources.DecodeString(-1158620656));

        try
        {
            bool fFound = false;

            foreach (ManagementObject result in searcher.Get())
            {
                Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158620620), new object[0]);

                object address = null;

                try
                {
                    address = result.GetPropertyValue(StringResources.DecodeString(-1158620598));
                }
                catch (Exception exc)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620637), new object[] { exc.Message });
                }

                if (address != null)
                {
                    string caption = address.ToString().Trim();
                    while (caption.StartsWith(StringResources.DecodeString(-1158645103)))
                    {
                        caption = caption.Substring(2);
                    }

                    while (caption.EndsWith(StringResources.DecodeString(-1158645103)))
                    {
                        caption = caption.Substring(0, caption.Length - 2);
                    }

                    machineIDNew = GetAddressNum(caption);
                    // The log entry records the untrimmed text, not the string that was converted.
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620626), new object[] { address.ToString() });
                    fFound = true;
                    break;
                }
            }

            if (!fFound)
            {
                searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");

                foreach (ManagementObject result in searcher.Get())
                {
                    Diagnostics.Log(TraceCategory.Info, "Found a Win32_PnPEntity.", new object[0]);

                    object address = null;

                    try
                    {
                        address = result.GetPropertyValue(StringResources.DecodeString(-1158620598));
                    }
                    catch (Exception exc)
                    {
                        Diagnostics.Log(TraceCategory.Error, "Attempt to retrieve address from Win32_PnPEntity failed: {0}", new object[] { exc.Message });
                    }

                    if (address != null)
                    {
                        string caption = address.ToString().Trim();
                        while (caption.StartsWith(StringResources.DecodeString(-1158645103)))
                        {
                            caption = caption.Substring(2);
                        }

                        while (caption.EndsWith(StringResources.DecodeString(-1158645103)))
                        {
                            caption = caption.Substring(0, caption.Length - 2);
                        }

                        machineIDNew = GetAddressNum(caption);
                        break;
                    }
                }
            }
        }
        catch (Exception exc)
        {
            Diagnostics.LogException(exc);
        }

        if (machineIDNew == 0)
        {
            string start = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
            if (!string.IsNullOrEmpty(start) && System.IO.Directory.Exists(start))
            {
                DirectoryInfo t = new DirectoryInfo(start);
                long ticks = t.CreationTimeUtc.Ticks;
                while (ticks > Int32.MaxValue)
                {
                    ticks = ticks / 2;
                }

                machineIDNew = (int) ticks;
            }
        }

        return machineIDNew;
    }

    /// <summary>
    /// Same trimmed lookup as MachineIdByTrimmedCreationTime, but WMI is skipped entirely when
    /// PathProvider.IsRemoteSession returns true. With fNoTicks true the Startup-folder fallback is
    /// also skipped, so the method can return 0.
    /// </summary>
    internal static int MachineIdWithFallback(bool fNoTicks)
    {
        int machineIDNew = 0;

        if (!PathProvider.IsRemoteSession())
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(StringResources.DecodeString(-1158620656));

            try
            {
                bool fFound = false;

                foreach (ManagementObject result in searcher.Get())
                {
                    Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158620620), new object[0]);

                    object address = null;

                    try
                    {
                        address = result.GetPropertyValue(StringResources.DecodeString(-1158620598));
                    }
                    catch (Exception exc)
                    {
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620637), new object[] { exc.Message });
                    }

                    if (address != null)
                    {
                        string caption = address.ToString().Trim();
                        while (caption.StartsWith(StringResources.DecodeString(-1158645103)))
                        {
                            caption = caption.Substring(2);
                        }

                        while (caption.EndsWith(StringResources.DecodeString(-1158645103)))
                        {
                            caption = caption.Substring(0, caption.Length - 2);
                        }

                        machineIDNew = GetAddressNum(caption);
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620626), new object[] { address.ToString() });
                        fFound = true;
                        break;
                    }
                }

                if (!fFound)
                {
                    searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");

                    foreach (ManagementObject result in searcher.Get())
                    {
                        Diagnostics.Log(TraceCategory.Info, "Found a Win32_PnPEntity.", new object[0]);

                        object address = null;

                        try
                        {
                            address = result.GetPropertyValue(StringResources.DecodeString(-1158620598));
                        }
                        catch (Exception exc)
                        {
                            Diagnostics.Log(TraceCategory.Error, "Attempt to retrieve address from Win32_PnPEntity failed: {0}", new object[] { exc.Message });
                        }

                        if (address != null)
                        {
                            string caption = address.ToString().Trim();
                            while (caption.StartsWith(StringResources.DecodeString(-1158645103)))
                            {
                                caption = caption.Substring(2);
                            }

                            while (caption.EndsWith(StringResources.DecodeString(-1158645103)))
                            {
                                caption = caption.Substring(0, caption.Length - 2);
                            }

                            machineIDNew = GetAddressNum(caption);
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Diagnostics.LogException(exc);
            }
        }

        // Reached with 0 when the session is remote, when no instance had the property, or when an
        // exception was caught above.
        if (machineIDNew == 0 && !fNoTicks)
        {
            string start = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
            if (!string.IsNullOrEmpty(start) && System.IO.Directory.Exists(start))
            {
                DirectoryInfo t = new DirectoryInfo(start);
                long ticks = t.CreationTimeUtc.Ticks;
                while (ticks > Int32.MaxValue)
                {
                    ticks = ticks / 2;
                }

                machineIDNew = (int) ticks;
            }
        }

        return machineIDNew;
    }

    /// <summary>
    /// Maps each character to a digit and parses the last nine: digits stay, letters become their
    /// distance from 'A' mod 10, anything else becomes '0'. "B4-x" gives B→1, 4, '-'→0, x (120 - 65
    /// = 55)→5, so "1405" and the value 1405.
    /// </summary>
    private static int GetAddressNum(string addr)
    {
        int val = 0;
        char[] chars = addr.ToCharArray();

        for (int i = 0; i < chars.Length; ++i)
        {
            if (!Char.IsDigit(chars[i]))
            {
                if (Char.IsLetter(chars[i]))
                {
                    int a = 0;
                    char repl;

                    a = chars[i] - (int)'A';
                    // Abs covers letters whose code lies below 'A'; after the modulo a is 0 to 9,
                    // so the default branch is never taken.
                    a = System.Math.Abs(a);
                    a = a % 10;

                    repl = '0';
                    switch (a)
                    {
                        case 0:
                            repl = '0';
                            break;
                        case 1:
                            repl = '1';
                            break;
                        case 2:
                            repl = '2';
                            break;
                        case 3:
                            repl = '3';
                            break;
                        case 4:
                            repl = '4';
                            break;
                        case 5:
                            repl = '5';
                            break;
                        case 6:
                            repl = '6';
                            break;
                        case 7:
                            repl = '7';
                            break;
                        case 8:
                            repl = '8';
                            break;
                        case 9:
                            repl = '9';
                            break;
                        default:
                            repl = '0';
                            break;
                    }

                    chars[i] = repl;
                }
                else
                {
                    chars[i] = '0';
                }
            }
        }

        string numStr = new string(chars);
        // Keeping nine characters keeps the value under 1,000,000,000 and within Int32:
        // "12345678901" becomes "345678901". An empty string makes Int32.Parse throw
        // FormatException, and a result of 0 reads to callers as not found.
        if (numStr.Length > 9)
            numStr = numStr.Substring(numStr.Length - 9);
        val = Int32.Parse(numStr);

        return val;
    }
}
