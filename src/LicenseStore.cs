/*
 * Keeps licence data in the Windows registry: it checks a machine-wide install entry, and it
 * writes and reads per-user values whose plain text is text-encoded and then AES-encrypted. Every
 * method uses the same key, salt, vector, iteration count and key size, so a value can only be
 * read back by code that uses those same parameters. The load methods split the decrypted text on
 * ';', treat the part after the last one as a year/month/day date and compare it with the current
 * time. GetOrCreateLicenseId reads the stored parts and, when none are found, generates a new
 * identifier and stores it. Failures are logged and become false, null or a silent return rather
 * than exceptions.
 */
using System;
using Microsoft.Win32;
using System.IO;

internal sealed class LicenseStore
{
    public LicenseStore()
    {}

    /// <summary>
    /// Returns true only when the machine key exists, its version value parses to an integer of at
    /// least 1, and its path value is non-empty and, joined with a fixed file name, names an
    /// existing file. A missing or non-numeric version value throws inside the try, and that
    /// exception is logged and reported as false.
    /// </summary>
    internal static bool IsInstalled()
     {
        bool ret = false;
        RegistryKey theKey = Registry.LocalMachine.OpenSubKey(StringResources.DecodeString(-1158557294));
        try
        {
            if (theKey != null)
            {
                int checkversion = int.Parse(theKey.GetValue(StringResources.DecodeString(-1158557276)).ToString());
                string path = theKey.GetValue(StringResources.DecodeString(-1158557101)) as string;
                if (path != null && path.Length > 0)
                {
                    path = Path.Combine(path, StringResources.DecodeString(-1158557119));
                    if (checkversion >= 1 && File.Exists(path))
                    {
                        ret = true;
                    }
                }
            }
            else
            {
                ret = false;
            }
        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158546210), exc);
            ret = false;
        }
        return ret;
    }

    /// <summary>
    /// Appends an expiry date two local days from now to the data, encodes and encrypts it, and
    /// writes the bytes to a per-user value whose name ends with the product code. The key is
    /// created when it cannot be opened for writing. Errors are logged and not thrown, so the
    /// caller cannot tell whether the write happened.
    /// </summary>
    internal static void StoreTrialKey(string data)
    {
        try
        {
            DateTime dt = DateTime.Now.AddDays(2); //add 2 days for expiry

            // The date parts go through a resource format string and are joined to the data with a
            // resource separator. LoadLicenseName later expects the text after the last ';' to
            // split on '/' into year, month and day.
            string expdate = string.Format(StringResources.DecodeString(-1158557069), dt.Year, dt.Month, dt.Day);
            data = data + StringResources.DecodeString(-1158656048) + expdate;
            string msg = TextCodec.Encode(data);

            string key = StringResources.DecodeString(-1158557080);
            string salt = StringResources.DecodeString(-1158610994);
            string vi = StringResources.DecodeString(-1158664160);
            int keySize = 256;
            string osSalt = StringResources.DecodeString(-1158664147);
            int osIterations = 2;

            // These parameters must match those in every load method; if any one differs, values
            // stored earlier no longer decrypt to the same text.
            byte[] cipherBytes = AesCrypto.EncryptToBytes(msg, key, salt, vi, osIterations, osSalt, keySize);
            RegistryKey theKey = Registry.CurrentUser.OpenSubKey(StringResources.DecodeString(-1158557184), true);
            if (theKey == null)
            {
                theKey = Registry.CurrentUser.CreateSubKey(StringResources.DecodeString(-1158557184));
            }
            if (theKey == null)
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158557126), new object[0]);
                return;

            }
            theKey.SetValue(StringResources.DecodeString(-1158556986) + LicenseManager.ProductCode.ToString(), cipherBytes);

        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158556943), exc);
        }
    }

    /// <summary>
    /// Reads the value written by StoreTrialKey, decrypts and decodes it, and returns the text
    /// before the last ';' only when the text after it is a year/month/day date whose 12:01:01 is
    /// not yet past. A missing value, a non-byte[] value, a malformed date or any exception gives
    /// null.
    /// </summary>
    internal static string LoadLicenseName(out string expirydate)
    {
        // expirydate is filled with the text before the first ';' before any check runs, so it can
        // hold a value even when null is returned.
        expirydate = null;
        try
        {
            RegistryKey theKey = Registry.CurrentUser.OpenSubKey(StringResources.DecodeString(-1158557184));
            if (theKey == null)
            {
                return null;
            }

            var result = theKey.GetValue(StringResources.DecodeString(-1158556986) + LicenseManager.ProductCode.ToString());
            if (result == null)
            {
                return null;
            }

            byte[] salted = result as byte[];
            if (salted == null)
            {
                return null;
            }

            string ret = null;
            string key = StringResources.DecodeString(-1158557080);
            string salt = StringResources.DecodeString(-1158610994);
            string vi = StringResources.DecodeString(-1158664160);
            int keySize = 256;
            string osSalt = StringResources.DecodeString(-1158664147);
            int osIterations = 2;
            ret = AesCrypto.DecryptBytesToString(salted, key, salt, vi, osIterations, osSalt, keySize);

            // If decoding throws or gives an empty string, the raw decrypted text is parsed
            // instead.
            try
            {
                string deci = TextCodec.Decode(ret);
                if (string.IsNullOrEmpty(deci) == false)
                {
                    ret = deci;
                }
            }
            catch
            {

            }

            // Example: for "A;B;Y/M/D", expirydate becomes "A" and the name returned is "A;B".
            int indec = ret.IndexOf(';');
            if (indec >= 0)
            {
                expirydate = ret.Substring(0, indec);
            }

            int i = ret.LastIndexOf(';');
            // i <= 0 rejects both a missing ';' and a ';' at the very start, which would leave an
            // empty name.
            if (i <= 0)
            {
                return null;
            }

            string key11 = ret.Substring(0, i);
            string val = ret.Substring(i + 1);

            string[] vals = val.Split('/');
            if (vals.Length != 3)
            {
                return null;
            }

            int year = 0; int month = 0; int day = 0;
            if (int.TryParse(vals[0], out year) == false)
            {
                return null;
            }
            if (int.TryParse(vals[1], out month) == false)
            {
                return null;
            }
            if (int.TryParse(vals[2], out day) == false)
            {
                return null;
            }

            // Parts out of range, such as month 13, make this constructor throw; the outer catch
            // logs it and null is returned.
            DateTime dtack = new DateTime(year, month, day, 12, 1, 1);
            if (dtack < DateTime.Now)
            {
                return null;
            }


            return key11;

        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158556943), exc);
        }

        return null;

    }

    /// <summary>
    /// Runs the same decrypt, decode and date checks as LoadLicenseName, but reads a different
    /// per-user key and a value name without the product code suffix.
    /// </summary>
    internal static string LoadBackupLicense(out string expirydate)
    {
        expirydate = null;
        try
        {
            RegistryKey theKey = Registry.CurrentUser.OpenSubKey( StringResources.DecodeString(-1158557029) );
            if (theKey == null)
            {
                return null;
            }

            var result = theKey.GetValue( StringResources.DecodeString(-1158557005) );
            if (result == null)
            {
                return null;
            }

            byte[] salted = result as byte[];
            if (salted == null)
            {
                return null;
            }

            string ret = null;
            string key = StringResources.DecodeString(-1158557080);
            string salt = StringResources.DecodeString(-1158610994);
            string vi = StringResources.DecodeString(-1158664160);
            int keySize = 256;
            string osSalt = StringResources.DecodeString(-1158664147);
            int osIterations = 2;
            ret = AesCrypto.DecryptBytesToString(salted, key, salt, vi, osIterations, osSalt, keySize);

            try
            {
                string deci = TextCodec.Decode(ret);
                if (string.IsNullOrEmpty(deci) == false)
                {
                    ret = deci;
                }
            }
            catch
            {

            }

            int indec = ret.IndexOf(';');
            if (indec >= 0)
            {
                expirydate = ret.Substring(0, indec);
            }


            #region validate
            int i = ret.LastIndexOf(';');
            if (i <= 0)
            {
                return null;
            }

            string key11 = ret.Substring(0, i);
            string val = ret.Substring(i + 1);

            string[] vals = val.Split('/');
            if (vals.Length != 3)
            {
                return null;
            }

            int year = 0; int month = 0; int day = 0;
            if (int.TryParse(vals[0], out year) == false)
            {
                return null;
            }
            if (int.TryParse(vals[1], out month) == false)
            {
                return null;
            }
            if (int.TryParse(vals[2], out day) == false)
            {
                return null;
            }

            DateTime dtack = new DateTime(year, month, day, 12, 1, 1);
            if (dtack < DateTime.Now)
            {
                return null;
            }

            #endregion

            return key11;

        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158556943), exc);
        }

        return null;

    }

    /// <summary>
    /// Appends a resource suffix to the data, encodes and encrypts it with the shared parameters,
    /// and writes it to a per-user value named from a resource prefix plus the product code.
    /// ReadLicenseParts reads that value and ClearLicense deletes it. Errors are logged and
    /// swallowed.
    /// </summary>
    internal static void StoreBackupLicense(string data)
    {
        try
        {
            string value = data + StringResources.DecodeString(-1158556995);
            string msg = TextCodec.Encode(value);
            string key = StringResources.DecodeString(-1158557080);
            string salt = StringResources.DecodeString(-1158610994);
            string vi = StringResources.DecodeString(-1158664160);
            int keySize = 256;
            string osSalt = StringResources.DecodeString(-1158664147);
            int osIterations = 2;

            byte[] cipherBytes = AesCrypto.EncryptToBytes(msg, key, salt, vi, osIterations, osSalt, keySize);
            RegistryKey theKey = Registry.CurrentUser.OpenSubKey( StringResources.DecodeString(-1158557184) , true);
            if (theKey==null)
            {
                theKey = Registry.CurrentUser.CreateSubKey( StringResources.DecodeString(-1158557184) );
            }
            if (theKey == null)
            {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158557126), new object[0]);
                return;

            }
            theKey.SetValue( StringResources.DecodeString(-1158557005)  + LicenseManager.ProductCode.ToString() , cipherBytes);
        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158557014), exc);
        }


    }

    /// <summary>
    /// Decrypts and decodes the value written by StoreBackupLicense and splits it on ';'. The first
    /// part is returned and the second goes to apikey. With fewer than two parts, null is returned
    /// and apikey stays empty. An empty decoded text is returned as it is. Unlike the load methods,
    /// a decode failure reaches the outer handler and gives null, and no date is checked.
    /// </summary>
    internal static string ReadLicenseParts(out string apikey)
    {


        string ret = null;
        apikey = string.Empty;
        try
        {
            RegistryKey theKey = Registry.CurrentUser.OpenSubKey( StringResources.DecodeString(-1158557184) );
            if (theKey == null)
            {
                return null;
            }


            var result = theKey.GetValue(StringResources.DecodeString(-1158557005)  + LicenseManager.ProductCode.ToString());
            if (result == null)
            {
                return null;
            }

            byte[] salted = result as byte[];
            if (salted == null)
            {
                return null;
            }


            string key = StringResources.DecodeString(-1158557080);
            string salt = StringResources.DecodeString(-1158610994);
            string vi = StringResources.DecodeString(-1158664160);
            int keySize = 256;
            string osSalt = StringResources.DecodeString(-1158664147);
            int osIterations = 2;
            string decoded = AesCrypto.DecryptBytesToString(salted, key, salt, vi, osIterations, osSalt, keySize);

            decoded = TextCodec.Decode(decoded);
            if (string.IsNullOrEmpty(decoded))
            {
                return decoded;
            }
            string[] vals = decoded.Split(';');
            if (vals != null && vals.Length > 1)
            {
                ret = vals[0];
                apikey = vals[1];
            }


        }
        catch (Exception exc)
        {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158556943), exc);
        }

        return ret;
    }
    /// <summary>
    /// Returns the identifier that ReadLicenseParts finds. When there is none, it creates a new id,
    /// stores it with StoreBackupLicense and returns it, so a later call reads it back if the
    /// silent write succeeded.
    /// </summary>
    internal static string GetOrCreateLicenseId(out string apikey)
    {
        apikey = string.Empty;
        string key = ReadLicenseParts(out apikey);
        if (string.IsNullOrEmpty(key))
        {
            if (string.IsNullOrEmpty(key))
            {
                key = IdGenerator.NewId();
            }
            StoreBackupLicense(key); //save it offline
        }

        return key;
    }

    /// <summary>
    /// Deletes the value that StoreBackupLicense writes, creating the per-user key first if it is
    /// missing. There is no catch here, so RegistryKey.DeleteValue throws to the caller when the
    /// value does not exist.
    /// </summary>
    internal static void ClearLicense()
    {
        RegistryKey theKey = Registry.CurrentUser.OpenSubKey( StringResources.DecodeString(-1158557184) , true);
        if (theKey == null)
        {
            theKey = Registry.CurrentUser.CreateSubKey( StringResources.DecodeString(-1158557184) );
        }
        if (theKey == null)
        {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158557126), new object[0]);
            return;

        }
        theKey.DeleteValue( StringResources.DecodeString(-1158557005) + LicenseManager.ProductCode.ToString());

    }

}
