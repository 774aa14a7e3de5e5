/*
 * Decides whether this install holds a valid license and derives machine-bound key strings.
 * CheckLicense and CheckLicenseCached send the license id, assembly version and ProductCode
 * through MessageBuilder and FileDownloader. If that gives no answer they try a reply stored by
 * LicenseStore, then properties read from an assembly in the app folder. The fields go to
 * ValidateLicenseData or ValidateLicenseKey, which check an RSA signature, the client name, the
 * package flags against LicenseEdition, and an expiry date. Key builders fold hardware hashes or
 * folder creation times into a long and write it as 16 alphabet characters. All state is static
 * and shared, including the key caches.
 */
using System;

/// <summary>
/// Apart from the empty constructor every member is static, so the settings, lookup tables and key
/// caches are process-wide. IsTrialExpired calls the base type's static
/// XmlConfigStore2.ReadAttributeValues.
/// </summary>
internal sealed class LicenseManager : XmlConfigStore2 {
    public LicenseManager() {
    }
    /// <summary>
    /// Starts at the enum's zero value. ValidateLicenseData and ValidateLicenseKey accept a
    /// lifetime package only when this equals Client, and reject any non-lifetime package when it
    /// does, so this must be set before either check runs.
    /// </summary>
    public static LicenseEdition LicenseEdition = default(LicenseEdition);
    public static bool CheckOnStart = true;
    /// <summary>
    /// Initialised from Tuning.Value03 and read almost everywhere. It drives the product-range
    /// tests, GetRequestKeys, GetProductName's index into ProductNames and GetProductIcon's image
    /// key. It is also the shift in ScrambleKey, decides whether the Get...LicenseKey methods
    /// scramble (code 0 or above 50), and triggers the rescaling in BuildMachineKey and
    /// GetTertiaryKeyFromDisks (above 75).
    /// </summary>
    public static int ProductCode = Tuning.Value03;
    public static bool SkipValidation = false;
    /// <summary>
    /// Within this class each of these seven flags affects only GetRefreshInterval: while a
    /// provider's flag is true its interval becomes 200 instead of 150.
    /// </summary>
    public static bool McxDirectEnabled = true;
    public static bool FnoDirectEnabled = true;
    public static bool NcdexDirectEnabled = true;
    public static bool EquityEnabled = true;
    public static bool CurrencyDerEnabled = true;
    public static bool ForexEnabled = true;
    public static bool YahooEnabled = true;
    /// <summary>
    /// Memo for GetPrimaryHardwareKey. Null or empty means not yet computed, so the key is rebuilt
    /// on every call until a non-empty string is stored.
    /// </summary>
    private static string cachedPrimaryKey = null;
    /// <summary>
    /// Memo for GetSecondaryHardwareKey, with the same null-or-empty rule as cachedPrimaryKey.
    /// </summary>
    private static string cachedSecondaryKey = null;
    /// <summary>
    /// Shared memo. GetTertiaryHardwareKey, BuildMachineKey(false) and GetTertiaryKeyFromDisks all
    /// read and write this one field. Whichever of them fills it first decides what the other two
    /// return from then on.
    /// </summary>
    private static string cachedMachineKey = null;
    /// <summary>
    /// Alphabet for ScrambleKey; InitializeLookupTables records each character's position in
    /// alternateLetters. The key builders load the same resource id into their local convertChars.
    /// </summary>
    private static string keyAlphabet = StringResources.DecodeString(-1158620514);
    /// <summary>
    /// Maps each keyAlphabet character to its index. It stays null until InitializeLookupTables
    /// runs.
    /// </summary>
    private static System.Collections.Generic.Dictionary<char, int>
        alternateLetters = null;
    /// <summary>
    /// Filled by InitializeLookupTables. Every value is true, so only whether a key is present
    /// matters.
    /// </summary>
    public static System.Collections.Generic.Dictionary<int, bool>
        ValidProductCodes = null;
    /// <summary>
    /// Indexed directly by ProductCode in GetProductName. The 86 entries cover codes 0 to 85, so
    /// any other code throws IndexOutOfRangeException there. Several resource ids appear more than
    /// once, so different codes can share one name.
    /// </summary>
    public static string[] ProductNames = new string[] {
            StringResources.DecodeString(-1158620505),
            StringResources.DecodeString(-1158620326),
            StringResources.DecodeString(-1158620344),
            StringResources.DecodeString(-1158620290),
            StringResources.DecodeString(-1158620394),
            StringResources.DecodeString(-1158620407),
            StringResources.DecodeString(-1158620356),
            StringResources.DecodeString(-1158620200),
            StringResources.DecodeString(-1158620174),
            StringResources.DecodeString(-1158620187),
            StringResources.DecodeString(-1158620287),
            StringResources.DecodeString(-1158620230),
            StringResources.DecodeString(-1158620251),
            StringResources.DecodeString(-1158620072),
            StringResources.DecodeString(-1158620047),
            StringResources.DecodeString(-1158620062),
            StringResources.DecodeString(-1158620140),
            StringResources.DecodeString(-1158620106),
            StringResources.DecodeString(-1158620121),
            StringResources.DecodeString(-1158619946),
            StringResources.DecodeString(-1158619956),
            StringResources.DecodeString(-1158619925),
            StringResources.DecodeString(-1158620030),
            StringResources.DecodeString(-1158619969),
            StringResources.DecodeString(-1158619817),
            StringResources.DecodeString(-1158619834),
            StringResources.DecodeString(-1158619778),
            StringResources.DecodeString(-1158619796),
            StringResources.DecodeString(-1158619902),
            StringResources.DecodeString(-1158619855),
            StringResources.DecodeString(-1158619844),
            StringResources.DecodeString(-1158619696),
            StringResources.DecodeString(-1158619712),
            StringResources.DecodeString(-1158619658),
            StringResources.DecodeString(-1158619670),
            StringResources.DecodeString(-1158619760),
            StringResources.DecodeString(-1158619762),
            StringResources.DecodeString(-1158619740),
            StringResources.DecodeString(-1158619557),
            StringResources.DecodeString(-1158619573),
            StringResources.DecodeString(-1158619530),
            StringResources.DecodeString(-1158619548),
            StringResources.DecodeString(-1158619634),
            StringResources.DecodeString(-1158619591),
            StringResources.DecodeString(-1158619438),
            StringResources.DecodeString(-1158619456),
            StringResources.DecodeString(-1158619402),
            StringResources.DecodeString(-1158619415),
            StringResources.DecodeString(-1158619494),
            StringResources.DecodeString(-1158619510),
            StringResources.DecodeString(-1158619485),
            StringResources.DecodeString(-1158619311),
            StringResources.DecodeString(-1158619415),
            StringResources.DecodeString(-1158619324),
            StringResources.DecodeString(-1158619270),
            StringResources.DecodeString(-1158619287),
            StringResources.DecodeString(-1158619378),
            StringResources.DecodeString(-1158619353),
            StringResources.DecodeString(-1158619178),
            StringResources.DecodeString(-1158619185),
            StringResources.DecodeString(-1158619144),
            StringResources.DecodeString(-1158619233),
            StringResources.DecodeString(-1158619216),
            StringResources.DecodeString(-1158619228),
            StringResources.DecodeString(-1158627234),
            StringResources.DecodeString(-1158627212),
            StringResources.DecodeString(-1158627221),
            StringResources.DecodeString(-1158627302),
            StringResources.DecodeString(-1158627324),
            StringResources.DecodeString(-1158620230),
            StringResources.DecodeString(-1158619855),
            StringResources.DecodeString(-1158627269),
            StringResources.DecodeString(-1158619696),
            StringResources.DecodeString(-1158627285),
            StringResources.DecodeString(-1158627110),
            StringResources.DecodeString(-1158627131),
            StringResources.DecodeString(-1158627077),
            StringResources.DecodeString(-1158627100),
            StringResources.DecodeString(-1158627192),
            StringResources.DecodeString(-1158627139),
            StringResources.DecodeString(-1158627153),
            StringResources.DecodeString(-1158626978),
            StringResources.DecodeString(-1158626957),
            StringResources.DecodeString(-1158626948),
            StringResources.DecodeString(-1158626962),
            StringResources.DecodeString(-1158627043)
        };

    /// <summary>
    /// Fifteen codes between 66 and 84 count here; 67, 75, 78 and 83 in that range do not. Every
    /// code listed is also among the codes InitializeLookupTables seeds into ValidProductCodes.
    /// </summary>
    public static bool IsFuturesProduct() {
        if ((ProductCode == 66) || (ProductCode == 68) || (ProductCode == 69) || (ProductCode == 70) || (ProductCode == 71) || (ProductCode == 72) || (ProductCode == 73) || (ProductCode == 74) || (ProductCode == 76) || (ProductCode == 77) || (ProductCode == 79) || (ProductCode == 80) || (ProductCode == 81) || (ProductCode == 82) || (ProductCode == 84)) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Codes 83 and 85 only. 83 is already seeded in ValidProductCodes, so 85 is the one code this
    /// test can add to that set.
    /// </summary>
    public static bool IsIndexProduct() {
        if ((ProductCode == 83) || (ProductCode == 85)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True for codes 6, 52 and 65 only; any other code, including negative ones, gives false.
    /// </summary>
    public static bool IsSpecialProduct() {
        if ((ProductCode == 6) || (ProductCode == 52) || (ProductCode == 65))
            return true;
        return false;
    }

    /// <summary>
    /// Returns a new two-element array on every call, so a caller can change it without affecting
    /// later calls. Codes 29 and 70 get one pair of resource strings; every other code gets the
    /// other pair.
    /// </summary>
    public static string[] GetRequestKeys() {
        if ((ProductCode == 29) || (ProductCode == 70)) {
            return new string[] {
                StringResources.DecodeString(-1158627059),
                StringResources.DecodeString(-1158627039)
            };
        }
        return new string[] {
                StringResources.DecodeString(-1158626862),
                StringResources.DecodeString(-1158626870)
        };
    }

    /// <summary>
    /// Builds both lookup tables lazily, each only while its field is null. After the first time, a
    /// call costs only two null checks; ScrambleKey relies on this and calls it every time.
    /// </summary>
    public static void InitializeLookupTables() {
        if (ValidProductCodes == null) {
            // The seeded codes are 65 to 84 except 67, 75 and 78, seventeen in all.
            ValidProductCodes = new System.Collections.Generic.Dictionary<int, bool>();
            ValidProductCodes.Add(65, true);
            ValidProductCodes.Add(66, true);
            ValidProductCodes.Add(68, true);
            ValidProductCodes.Add(69, true);
            ValidProductCodes.Add(70, true);
            ValidProductCodes.Add(71, true);
            ValidProductCodes.Add(72, true);
            ValidProductCodes.Add(73, true);
            ValidProductCodes.Add(74, true);
            ValidProductCodes.Add(76, true);
            ValidProductCodes.Add(77, true);
            ValidProductCodes.Add(79, true);
            ValidProductCodes.Add(80, true);
            ValidProductCodes.Add(81, true);
            ValidProductCodes.Add(82, true);
            ValidProductCodes.Add(83, true);
            ValidProductCodes.Add(84, true);

            // Now, also add our application to this list, if not already in the list
            if (ValidProductCodes.ContainsKey(ProductCode) == false) {
                // ProductCode joins the set only when it passes IsFuturesProduct or
                // IsIndexProduct. The futures codes and 83 are already seeded, so only code 85 can
                // be added here; a code such as 29 fails both tests and stays out.
                if ((IsFuturesProduct() == true) || (IsIndexProduct() == true)) {
                    ValidProductCodes.Add(ProductCode, true);
                }
            }
        }
        
        // Check similarly for alternate letters
        if (alternateLetters == null) {
            // Let's create the mapping dictionary for alternate letters
            alternateLetters = new
                System.Collections.Generic.Dictionary<char, int>();

            // Now, initialize
            char[] charArray = keyAlphabet.ToCharArray();
            // Positions are recorded in alphabet order, the index ScrambleKey shifts. A repeated
            // character would make Add throw ArgumentException. That would leave alternateLetters
            // non-null but only partly filled, and later calls would not rebuild it because the
            // field is no longer null.
            for (int i = 0; i < charArray.Length; i += 1) {
                alternateLetters.Add(charArray[i], i);
            }
        }
    }

    public static int GetRefreshInterval(DataProvider p)
    {
        // Every provider starts at 150. The seven listed providers move to 200 while their
        // matching Enabled flag is true. Any other value, such as Invalid, always gets 150. With
        // all flags at their defaults, each listed provider returns 200.
        int value = 150;
        switch (p)
        {
            case DataProvider.MCXDirect:
                if (McxDirectEnabled)
                {
                    value = 200;
                }
                break;
            case DataProvider.FnODirect:
                if (FnoDirectEnabled)
                {
                    value = 200;
                }
                break;
            case DataProvider.NCDEXDirect:
                if (NcdexDirectEnabled)
                {
                    value = 200;
                }
                break;
            case DataProvider.Equity:
                if (EquityEnabled)
                {
                    value = 200;
                }
                break;
            case DataProvider.CurrencyDer:
                if (CurrencyDerEnabled)
                {
                    value = 200;
                }
                break;
            case DataProvider.Forex:
                if (ForexEnabled)
                {
                    value = 200;
                }
                break;
            case DataProvider.Yahoo:
                if (YahooEnabled)
                {
                    value = 200;
                }
                break;
        }
        return value;

    }

    // Now, define internal functions
    private static string ScrambleKey(string s) {
        // Check and initialize as needed
        InitializeLookupTables();        
        // Shifts characters along keyAlphabet. Each character found in the alphabet moves forward
        // by offset positions, wrapping at the end; characters not in the alphabet pass through
        // unchanged. The lookup tables must exist first, hence the InitializeLookupTables call
        // above.
        int z = keyAlphabet.Length;
        
        char[] charArray = s.ToCharArray();
        // The shift is ProductCode itself. The key getters call this only when the code is 0 or
        // above 50.
        int offset = ProductCode;
        // Override with a fixed value for 0
        if (ProductCode == 0) {
            // Code 0 would shift by nothing, so it gets a fixed shift of 999 instead. With a
            // 10-character alphabet, for instance, that moves each character 9 places, since 999 %
            // 10 is 9.
            offset = 999;
        }

        // Now, Parse and updated the string
        for (int i = 0; i < charArray.Length; i += 1) {
            // Check for Exists
            if (alternateLetters.ContainsKey(charArray[i])) {
                // Update
                int j = (alternateLetters[charArray[i]] + offset) % z;
                // Worked example with a 10-character alphabet. A character at index 3 and
                // ProductCode 70 maps to (3 + 70) % 10 = 3, so it is unchanged, while code 77 maps
                // it to 80 % 10 = 0. If the alphabet were empty no character would be found, so
                // the modulo by zero never runs.
                charArray[i] = keyAlphabet[j];
            }
        }

        // Now, return the modified variable
        return new string(charArray);
    }
    /// <summary>
    /// Code 84 gets its own resource string instead of ProductNames[84]. Every other code indexes
    /// ProductNames directly, so codes outside 0 to 85 throw.
    /// </summary>
    public static string GetProductName() {
        if (ProductCode == 84) {
            return StringResources.DecodeString(-1158626828);
        }
        return ProductNames[ProductCode];
    }
    
    /// <summary>
    /// Returns PathProvider.cux() unchanged. GetLicenseFilePath, LoadIconFile and LoadImageFile
    /// append their suffixes to this base, so changing it moves all three files.
    /// </summary>
    public static string GetProductFileBase() {
        return PathProvider.cux();
    }

    /// <summary>
    /// Joins the app folder from PathProvider with the product base name plus a fixed suffix. Only
    /// the path is built; whether the file exists is not checked.
    /// </summary>
    public static string GetLicenseFilePath() {
        string location = PathProvider.GetAppFolderPath();
        string fileName = GetProductFileBase() + StringResources.DecodeString(-1158626905);
        location = System.IO.Path.Combine(location, fileName);
        return location;
    }

    /// <summary>
    /// Looks up an image keyed by ProductCode's decimal text; code 70, for example, uses key "70".
    /// When the list has no such image, the icon from LoadIconFile is returned instead, which is
    /// null if that file is missing. A null imageList throws NullReferenceException here.
    /// </summary>
    public static System.Drawing.Icon GetProductIcon(System.Windows.Forms.ImageList imageList) {
        if (imageList.Images[ProductCode.ToString()] == null) {
            return LoadIconFile();
        }
        System.Drawing.Image image1 = imageList.Images[ProductCode.ToString()];
        // Redraws the list image onto a new bitmap of the same size. The bitmap is then turned
        // into an Icon through Icon.FromHandle on its GetHicon handle.
        System.Drawing.Bitmap tempImg = new System.Drawing.Bitmap(image1.Width, image1.Height);
        System.Drawing.Graphics tempGraphics = System.Drawing.Graphics.FromImage(tempImg);
        tempGraphics.DrawImage(image1, 0, 0);
        tempGraphics.Flush();
        tempGraphics.Dispose();
        return System.Drawing.Icon.FromHandle(tempImg.GetHicon());
    }

    /// <summary>
    /// Returns null when the file is absent. Otherwise the Icon constructor reads it, and an
    /// unreadable file throws to the caller because nothing is caught here.
    /// </summary>
    public static System.Drawing.Icon LoadIconFile() {
        System.Drawing.Icon retValue = null;
        string assemblyLocation = PathProvider.GetAppFolderPath();
        // Uses the same suffix resource as LoadImageFile, so both methods read one file: here as
        // an Icon, there as an Image.
        string fileName = GetProductFileBase() + StringResources.DecodeString(-1158626729);
        assemblyLocation = System.IO.Path.Combine(assemblyLocation, fileName);
        if (System.IO.File.Exists(assemblyLocation) == true) {
            retValue = new System.Drawing.Icon(assemblyLocation);
        }
        return retValue;
    }

    /// <summary>
    /// Same path and missing-file rule as LoadIconFile, but loads through Image.FromFile. A present
    /// but unreadable file throws to the caller.
    /// </summary>
    public static System.Drawing.Image LoadImageFile() {
        System.Drawing.Image retValue = null;
        string assemblyLocation = PathProvider.GetAppFolderPath();
        string fileName = GetProductFileBase() + StringResources.DecodeString(-1158626729);
        assemblyLocation = System.IO.Path.Combine(assemblyLocation, fileName);
        if (System.IO.File.Exists(assemblyLocation) == true) {
            retValue = System.Drawing.Image.FromFile(assemblyLocation);
        }
        return retValue;
    }

    /// <summary>
    /// Unlike the two loaders above, this path uses a fixed file name with no product base and logs
    /// when the file is missing. It also swallows any load exception, so the caller gets null both
    /// for a missing file and for a broken one.
    /// </summary>
    public static System.Drawing.Image LoadLogoImage() {   
        string location = PathProvider.GetAppFolderPath();
        string fileName = StringResources.DecodeString(-1158626724);
        location = System.IO.Path.Combine(location, fileName);
        if (System.IO.File.Exists(location) == false) {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158626698), location);
            return null;
        }

        System.Drawing.Image retValue = null;
        try {
            retValue = System.Drawing.Image.FromFile(location);
        }
        catch { }
        return retValue;
    }

    // Now, the functions to check for App Specific license
    internal static ValidationResult CheckLicense(out string LicenseIDOutput, out System.DateTime LicenseExpiryOutput, out string ClientNameOutput, out string CenterNameOutput, out DataProvider Package, out int RemainingMinutes) {
        // Checks the server first, then the reply LicenseStore saved earlier, then license fields
        // read from an assembly in the app folder. Each later source is tried only when the
        // earlier ones reached no decision. Returns the ValidationResult and fills the six
        // outputs. RemainingMinutes is set only by a successful reply that has a seventh field.
        string licenseID = null;
        string licenseDateText = null;
        string packageText = null;        

        // Invalid is the default result and survives when every source is missing or fails.
        ValidationResult retValue = ValidationResult.Invalid;
        // Check for License Invalid Clock Tamper!
        bool temp = PathProvider.cux(StringResources.DecodeString(-1158652550));
        string localLicense = null;
        LicenseIDOutput = null;
        // Outputs start in a failed state: expiry one day in the past, Package Invalid,
        // RemainingMinutes 0. Any path that returns nothing usable therefore still reports no
        // license.
        LicenseExpiryOutput = System.DateTime.Now.AddDays(-1);
        ClientNameOutput = null;
        CenterNameOutput = null;
        Package = DataProvider.Invalid;
        RemainingMinutes = 0;

        // The license id from LicenseStore becomes the first part of the request message and, in
        // the final block, the fallback for both name outputs.
        string licensePath = LicenseStore.GetOrCreateLicenseId(
                    out localLicense);
        // To store version for our assembly
        string appVersion = System.Reflection.Assembly.
                    GetExecutingAssembly().GetName().Version.
                    ToString();

        // Generate signed client reult
        string clientResultSigned = MessageBuilder.ComposeTripleMessage(
                    licensePath, appVersion,
                    ProductCode.ToString());

        // Remove signing from it
        string clientResult = FileDownloader.DownloadText(
                    clientResultSigned);

        // Construct the date from the Client Result
        string[] results = null;
        // Set when the reply came from LicenseStore rather than the server. A stored reply is not
        // saved again, and its message field is not shown on success.
        bool localUsed = false;
        if (temp == true) {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158626814));
        }
        else {
            bool haveResult = true;
            bool inspectAssembly = true;
            // Now, check for valid content!
            if ((string.IsNullOrEmpty(clientResult) == false) &&
                (
                (clientResult.EndsWith(
                StringResources.DecodeString(-1158626777)) == false))) {
                // The result appears valid!
            }
            else {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158626637));
                clientResult = LicenseStore.LoadLicenseName(out localLicense);
                if (string.IsNullOrEmpty(clientResult) == true) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158626465));
                    haveResult = false;
                }
                else {
                    localUsed = true;
                }
            }

            if (haveResult == true) {
                // Extract results, and proceed accordingly
                results = clientResult.Split(';');
                if (results.Length >= 5) {
                    // Construct the result parts
                    licenseID = results[0] +
                        StringResources.DecodeString(-1158656048) + results[1] +
                        StringResources.DecodeString(-1158656048) + results[2] +
                        StringResources.DecodeString(-1158656048) + results[3];
                    licenseDateText = results[4];
                    // packageText is a fixed resource that VerifySignature decodes from Base64
                    // into the RSA public key XML. The key used for checking does not come from
                    // the reply.
                    packageText = StringResources.DecodeString(-1158626457);

                    // Continue now!
                    retValue = ValidateLicenseData(out LicenseIDOutput,
                        out LicenseExpiryOutput,
                        out ClientNameOutput,
                        out CenterNameOutput,
                        out Package,
                        licenseID, licenseDateText,
                        packageText, true);
                    // Worked example: a valid fresh reply A;B;C;D;SIG;Hello;45 is saved through
                    // StoreTrialKey, shows Hello in a message box and sets RemainingMinutes to 45.
                    // A seventh field of xx would leave RemainingMinutes at 0.
                    if (retValue == ValidationResult.Valid) {
                        // License is valid and verified!
                        if (localUsed == false) {
                            LicenseStore.StoreTrialKey(clientResult);

                            // Do we have message to display?
                            if (results.Length > 5) {
                                // Shown only for a fresh server reply, so the same text does not
                                // reappear when a stored reply is reused later. An empty sixth
                                // field shows nothing.
                                string displayMessage = results[5];
                                if (string.IsNullOrEmpty(displayMessage) == false) {
                                    System.Windows.Forms.MessageBox.Show(displayMessage,
                                        StringResources.DecodeString(-1158626260));
                                }
                            }
                        }

                        // Now, do we have the remaining minutes as well
                        if (results.Length > 6) {
                            string customInstruction = results[6];
                            if (int.TryParse(customInstruction, out RemainingMinutes) == false) {
                                // Assume 0
                                RemainingMinutes =  0;
                            }                            
                        }
                        // A valid reply is final, so the assembly fallback is skipped.
                        inspectAssembly = false;
                    }
                    else if (results.Length > 5) {
                        // Do we have minimal message to show for fail situation
                        // ex. License not valid for the feed or something
                        // similar?
                        string message = results[5];
                        // A rejected reply that carries a message is also final. The message is
                        // shown whether the reply was fresh or stored, and the assembly fallback
                        // is skipped. A rejected reply with exactly five fields lets the fallback
                        // run instead.
                        if (string.IsNullOrEmpty(message) == false) {
                            System.Windows.Forms.MessageBox.Show(message,
                                StringResources.DecodeString(-1158626260));
                        }
                        inspectAssembly = false;
                    }
                }
            }

            // Fallback source: a fixed-name assembly in the app folder is loaded and a type is
            // found by case-insensitive name with throwOnError true. Two public static properties
            // are then read as the license id and signature text. Any failure is caught and leaves
            // retValue as it was: a missing file, type or property (a null PropertyInfo makes
            // GetValue throw), or a null property value.
            if (inspectAssembly == true) {
                // Now, check for content of DLL!
                bool inspected = false;
                try {
                    string assemblyToInspect = null;
                    assemblyToInspect = PathProvider.GetAppFolderPath();
                    assemblyToInspect = System.IO.Path.Combine(
                            assemblyToInspect,
                            StringResources.DecodeString(-1158626105));
                    // Now, load this assembly in memory only        
                    System.Reflection.Assembly assemblyTemp =
                                    System.Reflection.Assembly.LoadFile(
                                            assemblyToInspect);
                    // Now, get the application type
                    System.Type applicationType =
                                    assemblyTemp.GetType(
                                            StringResources.DecodeString(-1158626053), true, true);

                    // Get the License ID Info
                    System.Reflection.PropertyInfo pInfo;
                    pInfo = applicationType.GetProperty(
                        StringResources.DecodeString(-1158626168),
                        System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    // For a static property, GetValue ignores its target argument, so passing the
                    // Type object works the same as passing null.
                    licenseID = pInfo.GetValue(
                        (object)applicationType, null).ToString();
                    // Get the License DateText Info
                    pInfo = applicationType.GetProperty(
                        StringResources.DecodeString(-1158626143),
                        System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    licenseDateText = pInfo.GetValue(
                        (object)applicationType, null).ToString();
                    inspected = true;
                }
                catch (System.Exception) {
                    // Fall back to the defaults
                }

                if (inspected == true) {
                    // Set package text
                    packageText = StringResources.DecodeString(-1158625967);

                    // Continue execution, ignoring the license result process which failed
                    retValue = ValidateLicenseData(out LicenseIDOutput,
                        out LicenseExpiryOutput,
                        out ClientNameOutput,
                        out CenterNameOutput,
                        out Package,
                        licenseID, licenseDateText,
                        packageText, true);
                }
            }
        }

        // Now, clean-up to dates, in case we are in no license existing
        if ((string.IsNullOrEmpty(ClientNameOutput) == true) ||
            (string.IsNullOrEmpty(CenterNameOutput) == true))
        {
            // Every path that left a name empty ends here as Invalid, with both names set to the
            // license id and the expiry set to yesterday. That includes the skipped check and
            // every failure before ValidateLicenseData sets CenterNameOutput. An Expired result
            // passes through unchanged once ValidateLicenseData has set both names.
            ClientNameOutput = LicenseStore.GetOrCreateLicenseId(out localLicense);
            retValue = ValidationResult.Invalid;
            CenterNameOutput = ClientNameOutput;
            LicenseExpiryOutput = System.DateTime.Now.AddDays(-1);            
        }

        // Return back the final value
        return retValue;
    }
    
    // Now, define internal function to do license check
    internal static ValidationResult ValidateLicenseData(out string LicenseIDOutput, out System.DateTime LicenseExpiryOutput, out string ClientNameOutput, out string CenterNameOutput, out DataProvider Package, string licenseID, string licenseDateText, string packageText, bool checkSignature) {
        // Checks a single license id offline. licenseID must hold four ';'-separated parts:
        // client, date as year/month/day, application name and package number. The checks run in
        // this order, and the first that fails decides the result: signature (unless
        // checkSignature is false), part count, package range, client name, lifetime flag against
        // LicenseEdition, date.
        string localLicense = null;
        ValidationResult retValue = ValidationResult.Invalid;
        
        LicenseIDOutput = null;
        LicenseExpiryOutput = System.DateTime.Now.AddDays(-1);
        // ClientNameOutput always holds this machine's license id, not the client named in the
        // license. The client part is compared against it below.
        ClientNameOutput = LicenseStore.GetOrCreateLicenseId(out localLicense);
        CenterNameOutput = null;
        Package = DataProvider.Invalid;

        // Ok, basic check, continue
        bool result = false;
        try {
            result = true;
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158625434), licenseID);
            // With checkSignature false the signature step is skipped, and the remaining checks
            // run on the id exactly as given.
            if (checkSignature == true) {
                result = VerifySignature(licenseID, licenseDateText,
                    packageText);
            }
            // A failed or throwing VerifySignature, such as a null id or malformed Base64, lands
            // here and returns Invalid.
            if (result == false) {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625511), licenseDateText, packageText);
                retValue = ValidationResult.Invalid;
                return retValue;
            }

            // Try to extract the Client, Date, Application, Package parts
            string[] results =
                            licenseID.Split(';');
            // Split never returns null, so the count test decides. "a;b;c" and "a;b;c;d;e" both
            // fail, and so does an id with an extra ';' inside any part.
            if (results == null || (results.Length != 4)) {
                // Error!
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625475));
                retValue = ValidationResult.Invalid;
                result = false;
                return retValue;
            }

            string client, licenseDate, applicationName, packageValue;
            client = results[0];
            licenseDate = results[1];
            applicationName = results[2];
            packageValue = results[3];

            int value = -1;
            // The package part must be a plain integer; text such as "5x" fails here.
            if (int.TryParse(packageValue, out value) == false) {
                // Error!
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625341));
                retValue = ValidationResult.Invalid;
                result = false;
                return retValue;
            }

            // Only values from 0 up to, but not including, 1073741824 (2^30) pass, so bits 30 and
            // 31 of the flag value are never set. Both -1 and 1073741824 are rejected.
            if ((value < 0) || (value >= 1073741824)) {
                // Error!
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625341));
                retValue = ValidationResult.Invalid;
                result = false;
                return retValue;
            }
            // The integer is taken as a DataProvider flag combination. Below, only the
            // LifeTimePackage bit is tested.
            Package = (DataProvider)value;

            // Check to see if we are diff center, how to deal
            CenterNameOutput = ClientNameOutput;
            // One reserved client value is refused outright, returning Invalid without a log
            // entry. Any other client must equal this machine's license id, ignoring case.
            if (client != StringResources.DecodeString(-1158625307))
            {    
                if (string.Compare(ClientNameOutput, client, true) != 0)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625378),
                        ClientNameOutput, client);
                    retValue = ValidationResult.Invalid;
                    CenterNameOutput = ClientNameOutput;
                    result = false;
                    return retValue;
                }
            }
            else
            {
                // The general client is not accepted here
                result = false;
                return retValue;
            }

            // Now, for Lifetime packages, we really dont need to check
            // with respect to any testing code (ex. dates)
            if ((Package & DataProvider.LifeTimePackage) == DataProvider.LifeTimePackage) {
                if (LicenseManager.LicenseEdition != LicenseEdition.Client) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625346));
                    retValue = ValidationResult.Invalid;
                    CenterNameOutput = ClientNameOutput;
                    result = false;
                    System.Windows.Forms.MessageBox.Show(
                        StringResources.DecodeString(-1158625156),
                        StringResources.DecodeString(-1158658861));
                    return retValue;
                }
                else {
                    result = true;
                    retValue = ValidationResult.Valid;
                    LicenseIDOutput = applicationName;
                    // A lifetime license skips the date check and reports an expiry 30 days from
                    // now, recomputed on every check.
                    LicenseExpiryOutput = System.DateTime.Now.AddDays(30);
                    return retValue;
                }
            }
            else if (LicenseEdition == LicenseEdition.Client) {
                // Overwise, prohibited lifetime package!
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625228));
                retValue = ValidationResult.Invalid;
                CenterNameOutput = ClientNameOutput;
                result = false;
                
                System.Windows.Forms.MessageBox.Show(
                    StringResources.DecodeString(-1158625030),
                    StringResources.DecodeString(-1158658861));
                return retValue;
            }

            // If area reached, we have a non lifetime license
            // Check today's date now
            try {
                System.DateTime currentDate = System.DateTime.Now;

                // subcheck
                string[] items;
                // The date part is year/month/day. Fewer than three pieces throws
                // IndexOutOfRangeException, and an impossible date such as month 13 makes the
                // DateTime constructor throw. Both are caught below and leave Invalid.
                items = licenseDate.Split('/');
                int iy, im, id;
                iy = 0;
                im = 0;
                id = 0;
                if (int.TryParse(items[0], out iy) == false) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620920),
                        items[0]);
                    retValue = ValidationResult.Invalid;
                    result = false;
                    return retValue;
                }
                if (int.TryParse(items[1], out im) == false) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620850),
                        items[1]);
                    result = false;
                    retValue = ValidationResult.Invalid;
                    return retValue;
                }
                if (int.TryParse(items[2], out id) == false) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620818),
                        items[2]);
                    result = false;
                    retValue = ValidationResult.Invalid;
                    return retValue;
                }

                System.DateTime expDate =
                                        new System.DateTime(iy, im, id);

                // Check to see if the current date is 2000,
                // unable to connec due to firewall?                
                if (currentDate.Year == 2000) {
                    // Now, check if our time check fails
                    bool wasLicenseValid = BuildDateReader.CanRunProbe();
                    // When the clock reads year 2000 the result is Invalid whatever CanRunProbe
                    // returns and however expDate compares with now; those only decide which
                    // return is taken.
                    result = false;
                    if (wasLicenseValid == true) {
                        result = false;
                        retValue = ValidationResult.Invalid;        
                        return retValue;
                    }
                    else {
                        if (System.DateTime.Now > expDate) {
                            retValue = ValidationResult.Invalid;
                        }
                        else {                            
                            retValue = ValidationResult.Invalid;
                        }
                        return retValue;
                    }
                }
                else {
                    // currentDate was read before the parsing above, so it is normally slightly
                    // behind Now and gets a fresh reading here.
                    if (currentDate < System.DateTime.Now)
                    {
                        // Set to current date to avoid past date issues.
                        currentDate = System.DateTime.Now;
                    }
                    // expDate is midnight at the start of the expiry day, so the license counts as
                    // Expired from just after that midnight. At 09:00 on the expiry day itself,
                    // currentDate is already later and Expired is returned.
                    if (currentDate > expDate) {
                        // Expired!
                        result = false;
                        retValue = ValidationResult.Expired;
                        return retValue;
                    }
                    
                    // Its valid
                    result = true;
                    // On success LicenseIDOutput is the application-name part and the expiry is
                    // the parsed date.
                    retValue = ValidationResult.Valid;
                    LicenseIDOutput = applicationName;
                    LicenseExpiryOutput = expDate;
                }
            }
            catch (System.Exception innerEx) {
                // Nothing to do, inner date check fail
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625125));                
                // Date errors end here with retValue still Invalid.
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158625104), innerEx);
                result = false;
            }
        }
        catch (System.Exception genEx) {
            // Any other exception is logged and Invalid returned, for example a null id when the
            // signature step is skipped.
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158625104), genEx);
        }

        // All done, return the variables and proceed now
        return retValue;
    }

    internal static bool IsTrialExpired() {
        // Returns true only when a signed value read through XmlConfigStore2 passes an RSA/SHA1
        // check against a fixed public key and the date inside it is still in the future. Every
        // other outcome returns false. A temporary file is created and opened first, and deleted
        // again only when the result is true.
        System.IO.FileStream fs = null;
        // GetTempFileName itself creates an empty file with a unique name; OpenOrCreate then opens
        // that existing file.
        string local = System.IO.Path.GetTempFileName();
        fs = new System.IO.FileStream(local,
            System.IO.FileMode.OpenOrCreate);

        // Set the initial variable to false, and only proceed on valid signature!
        bool signatureResult = false;
        // Load the RSA XML
        string[] rsaCryptoServiceSigned =
            new string[] { StringResources.DecodeString(-1158625967) };
        // Load the Digital Signature
        if (rsaCryptoServiceSigned != null &&
            rsaCryptoServiceSigned.Length > 0 &&
            rsaCryptoServiceSigned[0] != null &&
            rsaCryptoServiceSigned[0].Length > 0) {

            // The public key text uses the same resource id as the assembly fallback in
            // CheckLicense. Two attribute values are requested here: the signed text and its
            // Base64 signature.
            string[] rsaSignedData =
                XmlConfigStore2.ReadAttributeValues(StringResources.DecodeString(-1158625115), StringResources.DecodeString(-1158624932),
                new string[] {
                    StringResources.DecodeString(-1158624946),
                    StringResources.DecodeString(-1158624901)
                });

            // Both values must be present and non-empty, or the result stays false and the
            // temporary file is left in place.
            if (rsaSignedData != null && rsaSignedData.Length == 2 &&
                rsaSignedData[0] != null && rsaSignedData[0].Length > 0 &&
                rsaSignedData[1] != null && rsaSignedData[1].Length > 0) {
                // We have the required variables useful now!
                // Extract the original RSA XML                
                rsaCryptoServiceSigned[0] = System.Text.Encoding.ASCII.GetString(
                                System.Convert.FromBase64String(
                                    rsaCryptoServiceSigned[0]));
                // Now, convert the Base64 Encoded hashedData to bytes
                byte[] signedHashValue = System.Convert.FromBase64String(
                                rsaSignedData[1]);
                // Signed bytes are the ASCII form of the text. Non-ASCII characters become '?', so
                // the signer must have used the same encoding for the check to pass.
                byte[] originalData =
                                System.Text.Encoding.ASCII.GetBytes(
                                        rsaSignedData[0]);

                // Create a new instance of RSACryptoServiceProvider.
                System.Security.Cryptography.RSACryptoServiceProvider rsa =
                                        new System.Security.Cryptography.
                                        RSACryptoServiceProvider();
                // The key resource was decoded above from Base64 into ASCII RSA key XML, the same
                // format VerifySignature expects. Malformed Base64 or XML throws out of this
                // method, since nothing here catches it.
                rsa.FromXmlString(rsaCryptoServiceSigned[0]);

                // Verify the data using the signature.
                signatureResult = rsa.VerifyData(originalData,
                    new System.Security.Cryptography.
                                SHA1CryptoServiceProvider(),
                                signedHashValue);
                // After a verified signature, the date is read from character 49 of the signed
                // text onward. Text shorter than 49 characters makes Substring throw outside the
                // try below. Exactly 49 characters yields an empty date, which fails parsing.
                if (signatureResult == true) {
                    // Ok, proceed, extract the date, also
                    string licenseDateText = rsaSignedData[0]
                                    .Substring(49);
                    bool dateValid = true;

                    try {
                        string[] items;
                        // This date is month/day/year, unlike ValidateLicenseData's
                        // year/month/day. Each failing part is logged with the resource that
                        // ValidateLicenseData uses for the same field.
                        items = licenseDateText.Split('/');
                        int id, im, iy;
                        id = 0;
                        im = 0;
                        iy = 0;
                        if (int.TryParse(items[0], out im) == false)
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620850),
                                items[0]);
                            dateValid = false;
                        }
                        else if (int.TryParse(items[1], out id) == false)
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620818),
                                items[1]);
                            dateValid = false;
                        }
                        else if (int.TryParse(items[2], out iy) == false)
                        {
                            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620920),
                                items[2]);
                            dateValid = false;
                        }
                        else
                        {
                            System.DateTime expDate =
                                                    new System.DateTime(iy, im, id);

                            System.DateTime currentDate = System.DateTime.Now;
                            // Uses >=, so the value is already expired at exactly midnight of the
                            // stored day, where ValidateLicenseData's strict > would still pass.
                            if (currentDate >= expDate) {
                                // Expired by date
                                dateValid = false;
                            }
                        }
                    }
                    catch (System.Exception innerEx) {
                        // Nothing to do, inner date check fail
                        Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625125));
                        Diagnostics.LogMessageException(StringResources.DecodeString(-1158624927), innerEx);
                    }
                    // A signature that verifies but carries a past date, or a part that fails
                    // TryParse, ends as false.
                    signatureResult = dateValid;
                }
            }
        }

        // Dispose the file stream now
        fs.Dispose();
        // The stream is closed before the delete so the file is not held open. A failed delete is
        // only logged and does not change the result.
        bool returnValue = signatureResult;
        if (signatureResult == true) {
            // Ok, delete the temporary file
            try {
                System.IO.File.Delete(local);
            }
            catch (System.Exception innerEx) {
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158624927), innerEx);
            }
        }
        
        // Simply return back the exported content as the result
        return returnValue;
    }
	
    internal static ValidationResult CheckLicenseCached(out string LicenseIDOutput, out System.DateTime LicenseExpiryOutput, out string ClientNameOutput, out string CenterNameOutput, out DataProvider Package) {
        // Same three-source flow as CheckLicense, with these differences. Any non-empty server
        // reply is accepted, without the suffix test. Validation goes through ValidateLicenseKey,
        // which always checks the signature. A successful reply's message and minutes fields are
        // ignored, and there is no RemainingMinutes output.
        string licenseID = null;
        string licenseDateText = null;
        string packageText = null;

        ValidationResult retValue = ValidationResult.Invalid;
        // Check for License Invalid Clock Tamper!
        bool temp = PathProvider.cux(StringResources.DecodeString(-1158652550));
        LicenseIDOutput = null;
        LicenseExpiryOutput = System.DateTime.Now.AddDays(-1);
        ClientNameOutput = null;
        CenterNameOutput = null;
        Package = DataProvider.Invalid;
        string localLicense = null;

        string licensePath = LicenseStore.GetOrCreateLicenseId(
                    out localLicense);
        // To store version for our assembly
        string appVersion = System.Reflection.Assembly.
                    GetExecutingAssembly().GetName().Version.
                    ToString();

        // Generate signed client reult
        string clientResultSigned = MessageBuilder.ComposeTripleMessage(
                    licensePath, appVersion, 
                    ProductCode.ToString());

        // Remove signing from it
        string clientResult = FileDownloader.DownloadText(
                    clientResultSigned);

        // Construct the date from the Client Result
        string[] results = null;
        bool localUsed = false;
        if (temp == true) {
            Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158626814));
        }
        else {
            bool haveResult = true;
            bool inspectAssembly = true;
            // Now, check for valid content!
            if (string.IsNullOrEmpty(clientResult) == false) {
                // The result appears valid!
            }
            else {
                // Only an empty server reply reaches here; CheckLicense also sends replies ending
                // in a particular suffix down this path.
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158626637));                
                clientResult = LicenseStore.LoadLicenseName(out localLicense);
                if (string.IsNullOrEmpty(clientResult) ==
                    true) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158626465));
                    haveResult = false;
                }
                else {
                    localUsed = true;
                }
            }

            if (haveResult == true) {
                // Extract results, and proceed accordingly
                results = clientResult.Split(';');
                // Same field layout as in CheckLicense. Field 5 is used only on failure, where it
                // is shown as a message; field 6 is not read.
                if (results.Length >= 5) {
                    // Construct the result parts
                    licenseID = results[0] +
                        StringResources.DecodeString(-1158656048) + results[1] +
                        StringResources.DecodeString(-1158656048) + results[2] +
                        StringResources.DecodeString(-1158656048) + results[3];
                    licenseDateText = results[4];
                    packageText = StringResources.DecodeString(-1158626457);

                    // Continue now!
                    retValue = ValidateLicenseKey(out LicenseIDOutput,
                        out LicenseExpiryOutput,
                        out ClientNameOutput,
                        out CenterNameOutput,
                        out Package,
                        licenseID, licenseDateText,
                        packageText);
                    if (retValue == ValidationResult.Valid) {
                        // License is valid and verified!
                        if (localUsed == false) {
                            // Only a validated fresh server reply is saved; a reply loaded from
                            // LicenseStore is not written back.
                            LicenseStore.StoreTrialKey(clientResult);
                        }
                        inspectAssembly = false;
                    }
                    else if (results.Length > 5) {
                        // Do we have minimal message to show for fail situation
                        // ex. License not valid for the feed or something
                        // similar?
                        string message = results[5];
                        if (string.IsNullOrEmpty(message) == false) {
                            System.Windows.Forms.MessageBox.Show(
                                message, StringResources.DecodeString(-1158626260));
                        }
                        inspectAssembly = false;
                    }
                }
            }

            // Assembly fallback identical to CheckLicense: every failure is caught and retValue is
            // left unchanged.
            if (inspectAssembly == true) {
                // Now, check for content of DLL!
                bool inspected = false;
                try {
                    string assemblyToInspect = null;
                    assemblyToInspect = PathProvider.GetAppFolderPath();
                    assemblyToInspect = System.IO.Path.Combine(
                            assemblyToInspect,
                            StringResources.DecodeString(-1158626105));
                    // Now, load this assembly in memory only        
                    System.Reflection.Assembly assemblyTemp =
                                    System.Reflection.Assembly.LoadFile(
                                            assemblyToInspect);
                    // Now, get the application type
                    System.Type applicationType =
                                    assemblyTemp.GetType(
                                            StringResources.DecodeString(-1158626053), true, true);

                    // Get the License ID Info
                    System.Reflection.PropertyInfo pInfo;
                    pInfo = applicationType.GetProperty(
                        StringResources.DecodeString(-1158626168),
                        System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    licenseID = pInfo.GetValue(
                        (object)applicationType, null).ToString();
                    // Get the License DateText Info
                    pInfo = applicationType.GetProperty(
                        StringResources.DecodeString(-1158626143),
                        System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    licenseDateText = pInfo.GetValue(
                        (object)applicationType, null).ToString();
                    inspected = true;
                }
                catch (System.Exception) {
                    // Fall back to the defaults
                }

                // Uses the same public key resource as the assembly path in CheckLicense.
                if (inspected == true) {
                    // Set package text
                    packageText = StringResources.DecodeString(-1158625967);
                    
                    // Continue execution, ignoring the license result process which failed
                    retValue = ValidateLicenseKey(out LicenseIDOutput,
                        out LicenseExpiryOutput,
                        out ClientNameOutput,
                        out CenterNameOutput,
                        out Package,
                        licenseID, licenseDateText,
                        packageText);            
                }
            }
        }

        // Now, clean-up to dates, in case we are in no license existing
        if ((string.IsNullOrEmpty(ClientNameOutput) ==
            true) || (string.IsNullOrEmpty(
            CenterNameOutput) == true)) {
            // Same final reset as CheckLicense: an empty name means Invalid, with both names set
            // to the license id and expiry yesterday.
            ClientNameOutput = LicenseStore.GetOrCreateLicenseId(out localLicense);
            retValue = ValidationResult.Invalid;
            CenterNameOutput = ClientNameOutput;
            LicenseExpiryOutput = System.DateTime.Now.AddDays(
                -1);            
        }

        // Return back the final value
        return retValue;
    }
   
    // Now, define internal function to do license check
    internal static ValidationResult ValidateLicenseKey(out string LicenseIDOutput, out System.DateTime LicenseExpiryOutput, out string ClientNameOutput, out string CenterNameOutput, out DataProvider Package, string licenseID, string licenseDateText, string packageText) {
        // Same checks as ValidateLicenseData with the signature always verified, except for the
        // reserved client value. Here that client skips the name comparison and is refused only
        // when its package has the LifeTimePackage bit. Because the edition check follows, it can
        // pass only on a non-Client edition with a dated package.
        string localLicense = null;
        ValidationResult retValue = ValidationResult.Invalid;

        LicenseIDOutput = null;
        LicenseExpiryOutput = System.DateTime.Now.AddDays(-1);
        ClientNameOutput = LicenseStore.GetOrCreateLicenseId(out localLicense);
        CenterNameOutput = null;
        Package = DataProvider.Invalid;

        // Ok, basic check, continue
        bool result = false;
        try {
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158625434), licenseID);
            // A false result, or any exception handled inside VerifySignature, returns Invalid
            // right after.
            result = VerifySignature(licenseID, licenseDateText,
                packageText);
            if (result == false) {
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625511), licenseDateText, packageText);
                retValue = ValidationResult.Invalid;
                return retValue;
            }

            // Try to extract the Client, Date, Application, Package parts
            string[] results =
                            licenseID.Split(';');
            // The id must split into exactly four parts, as in ValidateLicenseData.
            if (results == null || (results.Length != 4)) {
                // Error!
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625475));
                retValue = ValidationResult.Invalid;
                result = false;
                return retValue;
            }

            string client, licenseDate, applicationName, packageValue;
            client = results[0];
            licenseDate = results[1];
            applicationName = results[2];
            packageValue = results[3];

            int value = -1;
            if (int.TryParse(packageValue, out value) == false) {
                // Error!
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625341));
                retValue = ValidationResult.Invalid;
                result = false;
                return retValue;
            }

            // Same 0 to 2^30 exclusive range as ValidateLicenseData; -1 and 1073741824 both fail.
            if ((value < 0) || (value >= 1073741824)) {
                // Error!
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625341));
                retValue = ValidationResult.Invalid;
                result = false;
                return retValue;
            }
            Package = (DataProvider)value;

            // Check to see if we are diff center, how to deal
            CenterNameOutput = ClientNameOutput;
            // Clients other than the reserved value must match this machine's license id, ignoring
            // case.
            if (client != StringResources.DecodeString(-1158625307))
            {                                             
                if (string.Compare(ClientNameOutput, client, true) != 0)
                {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625378), ClientNameOutput, client);
                    retValue = ValidationResult.Invalid;
                    CenterNameOutput = ClientNameOutput;
                    result = false;                    
                    return retValue;
                }
            }
            else if ((Package & DataProvider.LifeTimePackage) ==
                DataProvider.LifeTimePackage) {
                // The general client can't hold a lifetime package
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625006));
                // The reserved client with a lifetime package is refused, this time with a log
                // entry.
                retValue = ValidationResult.Invalid;
                CenterNameOutput = ClientNameOutput;
                result = false;                
                return retValue;
            }

            // Now, for Lifetime packages, we really dont need to check
            // with respect to any testing code (ex. dates)
            if ((Package & DataProvider.LifeTimePackage) == DataProvider.LifeTimePackage) {
                // A lifetime package on a non-Client edition is Invalid; the message box uses a
                // different text resource than ValidateLicenseData does.
                if (LicenseEdition != LicenseEdition.Client) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625346));
                    retValue = ValidationResult.Invalid;
                    CenterNameOutput = ClientNameOutput;
                    result = false;
                    System.Windows.Forms.MessageBox.Show(
                        StringResources.DecodeString(-1158624972),
                        StringResources.DecodeString(-1158658861));
                    return retValue;
                }
                else {
                    result = true;
                    retValue = ValidationResult.Valid;
                    LicenseIDOutput = applicationName;
                    // A lifetime license gets a 30-day expiry, recomputed on every check.
                    LicenseExpiryOutput = System.DateTime.Now.AddDays(30);
                    return retValue;
                }
            }
            else if (LicenseEdition == LicenseEdition.Client) {
                // Overwise, prohibited lifetime package!
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625228));
                // The Client edition refuses any dated package.
                retValue = ValidationResult.Invalid;
                CenterNameOutput = ClientNameOutput;
                result = false;

                System.Windows.Forms.MessageBox.Show(
                    StringResources.DecodeString(-1158625030),
                    StringResources.DecodeString(-1158658861));
                return retValue;
            }

            // Check for today's date now
            try {
                System.DateTime currentDate = System.DateTime.Now;

                // subcheck
                string[] items;
                // Parsed as year/month/day, as in ValidateLicenseData. A missing part or an
                // impossible date throws and is caught below.
                items = licenseDate.Split('/');
                int iy, im, id;
                iy = 0;
                im = 0;
                id = 0;
                if (int.TryParse(items[0], out iy) == false) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620920),
                        items[0]);
                    retValue = ValidationResult.Invalid;
                    result = false;
                    return retValue;
                }
                if (int.TryParse(items[1], out im) == false) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620850),
                        items[1]);
                    result = false;
                    retValue = ValidationResult.Invalid;
                    return retValue;
                }
                if (int.TryParse(items[2], out id) == false) {
                    Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158620818),
                        items[2]);
                    result = false;
                    retValue = ValidationResult.Invalid;
                    return retValue;
                }

                System.DateTime expDate =
                                        new System.DateTime(iy, im, id);

                // Check to see if the current date is 2000,
                // unable to connec due to firewall?
                if (currentDate.Year == 2000) {
                    // Now, check if our time check fails
                    bool wasLicenseValid = BuildDateReader.CanRunProbe();
                    // A clock reading of year 2000 gives Invalid on every path here, as in
                    // ValidateLicenseData.
                    result = false;
                    if (wasLicenseValid == true) {
                        result = false;
                        retValue = ValidationResult.Invalid;
                        return retValue;
                    }
                    else {
                        if (System.DateTime.Now > expDate) {
                            retValue = ValidationResult.Invalid;
                        }
                        else
                        {                           
                            retValue = ValidationResult.Invalid;
                        }
                        return retValue;
                    }
                }
                else
                {
                    if (currentDate < System.DateTime.Now)
                    {
                        // Set to current date to avoid past date issues.
                        currentDate = System.DateTime.Now;
                    }
                    // Strictly later than midnight at the start of the expiry day means Expired,
                    // so the license lasts through the previous day.
                    if (currentDate > expDate)
                    {
                        // Expired!
                        result = false;
                        retValue = ValidationResult.Expired;
                        return retValue;
                    }

                    // Its valid, and up-to-date!
                    result = true;
                    // On success LicenseIDOutput is the application-name part and the expiry is
                    // the parsed date.
                    retValue = ValidationResult.Valid;
                    LicenseIDOutput = applicationName;
                    LicenseExpiryOutput = expDate;
                }
            }
            catch (System.Exception innerEx) {
                // Nothing to do, inner date check fail
                Diagnostics.Log(TraceCategory.Error, StringResources.DecodeString(-1158625125));
                Diagnostics.LogMessageException(StringResources.DecodeString(-1158625104), innerEx);
                result = false;
            }            
        }
        catch (System.Exception genEx) {
            // Any exception outside the date block is logged and leaves Invalid.
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158625104), genEx);
        }
        
        // All done, return the variables and proceed now
        return retValue;
    }

    // Now, define internal function to do basic validation with the server
    internal static bool VerifyServerResponse(string licenseID, out string outputMessage) {
        // Posts an AES-encrypted message carrying the license id and current tick count to the
        // address from MessageBuilder.BuildSectionTag. Returns true only when the reply equals a
        // fixed resource text, ignoring case. outputMessage receives the raw reply either way, or
        // null when PostData failed.
        bool result = false;
        outputMessage = null;

        // Let the logic happen here
        string value = MessageBuilder.BuildSectionTag();
        // DateTime.Now.Ticks makes each message differ from the previous one, even for the same
        // license id.
        string key = string.Format(StringResources.DecodeString(-1158624807), 
            licenseID, DateTime.Now.Ticks);
        // The remaining arguments are fixed resources and numbers passed straight to
        // AesCrypto.EncryptToBytes, which returns the bytes sent as the request body.
        byte[] originalBytes = AesCrypto.EncryptToBytes(key,
                    StringResources.DecodeString(-1158624821),
                    StringResources.DecodeString(-1158624797),
                    StringResources.DecodeString(-1158664160),
                    2,
                    StringResources.DecodeString(-1158624869),
                    256);
        // PostData returns null on any network or HTTP failure; that null is what outputMessage
        // then holds.
        string output = PostData(value, originalBytes);
        outputMessage = output;

        // Check for positive value here!
        if (string.Compare(output, StringResources.DecodeString(-1158663847), true) == 0) {
            result = true;            
        }
        
        // Return back the result!
        return result;
    }
    
    /// <summary>
    /// Builds the machine key fresh through BuildMachineKey(true), which neither reads nor fills
    /// cachedMachineKey. The key is then scrambled when ProductCode is 0 or above 50: code 29
    /// returns the raw key, code 70 shifts it by 70.
    /// </summary>
    internal static string GetLicenseKey() {
        // Check based on boost for Major Feed via Machine Key
        string key = BuildMachineKey(true);
        if ((ProductCode == 0) || (ProductCode > 50)) {
            key = ScrambleKey(key);
        }

        return key;
    }
    // Functions to return the machine key and public key
    internal static string GetFreshLicenseKey() {
        // Check based on boost for Major Feed via SAM
        string key = BuildMachineKey(false);
        // BuildMachineKey(false) above returns cachedMachineKey if any of the builders sharing it
        // ran first, and fills it otherwise. The scramble rule is the same as GetLicenseKey's.
        if ((ProductCode == 0) || (ProductCode > 50)) {
            key = ScrambleKey(key);
        }

        return key;
    }

    /// <summary>
    /// GetTertiaryKeyFromDisks shares cachedMachineKey with BuildMachineKey(false) and
    /// GetTertiaryHardwareKey. After any of those runs, the same unscrambled base is used here.
    /// Scrambling follows the same ProductCode rule.
    /// </summary>
    internal static string GetSecondaryLicenseKey() {        
        // Check based on boost for non Major Feed via SAM
        string key = GetTertiaryKeyFromDisks();
        if ((ProductCode == 0) || (ProductCode > 50)) {            
            key = ScrambleKey(key);
        }

        return key;
    }

    /// <summary>
    /// Builds a 16-character key from the average creation time of up to three system folders plus
    /// four HardwareFingerprint hashes. Nothing is cached, so every call reads the machine again.
    /// </summary>
    internal static string BuildHardwareKey() {
        string[] folderChecks = new string[] {
            System.Environment.SystemDirectory,
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.System),
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.ProgramFiles)
        };
        // Counting first lets each folder's ticks be divided before summing, which averages them
        // without overflowing a long. Two existing folders with ticks T1 and T2 give T1/2 + T2/2.
        // With no folder present the second loop never divides and the total stays 0.
        long folderCount = 0;
        long totalFolderTicksCreated = 0;
        foreach (string s in folderChecks) {
            if (System.IO.Directory.Exists(s) == true) {
                folderCount += 1;
            }
        }
        foreach (string s in folderChecks) {
            if (System.IO.Directory.Exists(s) == true) {
                System.IO.DirectoryInfo info =
                    new System.IO.DirectoryInfo(s);
                // CreationTimeUtc is independent of the local time zone, so the total does not
                // move when the zone or daylight saving changes.
                long created = info.CreationTimeUtc.Ticks;
                totalFolderTicksCreated += (created / folderCount);
            }
        }

        int hardDiskSerial = 0;
        int macSerial = 0, cpuSerial = 0, motherBoardSerial = 0;
        // The four hashes are added only after all four calls succeed. If any call throws, none is
        // added and the folder average stands alone.
        try {
            hardDiskSerial = HardwareFingerprint.VolumeSerialHash(null);
            cpuSerial = HardwareFingerprint.WmiPropertyHash();
            motherBoardSerial = HardwareFingerprint.WmiPropertyHashTolerant();
            macSerial = HardwareFingerprint.MacAddressHash();
            totalFolderTicksCreated += (hardDiskSerial + cpuSerial +
                 motherBoardSerial + macSerial);
        }
        catch (System.Exception inner) {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158624884), inner);
        }
        // Convert now
        string convertChars = StringResources.DecodeString(-1158620514);
        string convertString = string.Empty;
        // Writes the value in base convertChars.Length, lowest digit first, appending to
        // convertString. While fewer than 16 characters exist, the previous starting value times 7
        // is converted and appended as well; earlier digits are kept. With a 10-character
        // alphabet: 1234 gives 4 characters, 8638 gives 4 more, 60466 gives 5 (13 in all), 423262
        // gives 6 (19 in all), then the string is cut to 16.
        while (true) {
            long savedValue = totalFolderTicksCreated;
            while (totalFolderTicksCreated > 0) {
                convertString = convertString + 
                    convertChars[(int)(totalFolderTicksCreated %
                    convertChars.Length)];
                totalFolderTicksCreated /= convertChars.Length;
            }
            if (convertString.Length < 16) {
                // Retry
                totalFolderTicksCreated = savedValue * 7;
                // A negative value yields no digits. It is multiplied by 7 and negated, so -5
                // continues as 35. A product that wraps negative is flipped back in the same way.
                if (totalFolderTicksCreated < 0) {
                    totalFolderTicksCreated *= -1;
                }
            }
            else {
                break;
            }
        }

        // Check to force shorten
        if (convertString.Length > 16) {
            // Longer results keep their first 16 characters, which are the lowest-order digits of
            // the earliest rounds.
            convertString = convertString.Substring(0, 16);
        }

        return convertString;
    }

    /// <summary>
    /// Cached 16-character key from four hashes: VolumeSerialHash(null), WmiPropertyHash,
    /// WmiPropertyHashTolerant and MacAddressHash. The local variable names do not match these
    /// sources, so follow the calls.
    /// </summary>
    internal static string GetPrimaryHardwareKey() {
        if (string.IsNullOrEmpty(cachedPrimaryKey) == false) {
            return cachedPrimaryKey;
        }

        // A simpler routine to divide our machine key by 10!!
        long machineKey = 0;
        try {
            int prim = 0;
            int hardDiskSerial = 0;
            int motherBoardSerial = 0;
            int cpuSerial = 0;            
            hardDiskSerial = HardwareFingerprint.VolumeSerialHash(null);
            prim = HardwareFingerprint.WmiPropertyHash();
            cpuSerial = HardwareFingerprint.WmiPropertyHashTolerant();
            motherBoardSerial = HardwareFingerprint.MacAddressHash();
            long hardDiskSerial64 = hardDiskSerial;
            long cpuSerial64 = prim;
            long motherBoardSerial64 = cpuSerial;
            long systemSerial64 = motherBoardSerial;

            // Mixing step: sum the four values, then add the absolute value of each shifted left
            // by 8, 16, 24 and 32 bits in turn. With inputs 1, 2, 3, 4 this gives 10, 266, 131338,
            // 50462986 and 17230332170. In the default unchecked context the additions wrap rather
            // than throw. Math.Abs on long.MinValue throws OverflowException, which the catch
            // turns into the folder fallback.
            machineKey = hardDiskSerial64 + cpuSerial64 + motherBoardSerial64 +
                systemSerial64; 
            machineKey = Math.Abs(machineKey) + 
                Math.Abs(hardDiskSerial64 << 8);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(cpuSerial64 << 16);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(motherBoardSerial64 << 24);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(systemSerial64 << 32);
            machineKey = Math.Abs(machineKey);
        }
        catch (System.Exception inner) {
            // This fallback averages the creation times of two system folders. Unlike the other
            // builders, it runs only after an exception, not on a zero or negative mix.
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158624884), inner);
            // Fetch in traditional manner
            long folderCount = 0;
            string[] folderChecks = new string[] {
                System.Environment.SystemDirectory,
                System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.System)
            };
            machineKey = 0;
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    folderCount += 1;
                }
            }
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    System.IO.DirectoryInfo info =
                        new System.IO.DirectoryInfo(s);
                    long created = info.CreationTimeUtc.Ticks;
                    machineKey += (created / folderCount);
                }
            }
        }

        // Convert now
        string convertChars = StringResources.DecodeString(-1158620514);
        string convertString = string.Empty;
        while (true) {
            long savedValue = machineKey;
            while (machineKey > 0) {
                convertString = convertString +
                    convertChars[(int)(machineKey %
                    convertChars.Length)];
                machineKey /= convertChars.Length;
            }
            if (convertString.Length < 16) {
                // Retry
                machineKey = savedValue * 7;
                if (machineKey < 0) {
                    machineKey *= -1;
                }
            }
            else {
                break;
            }
        }

        // Check to force shorten
        if (convertString.Length > 16) {
            convertString = convertString.Substring(0, 16);
        }
        
        // Set as a cached instance
        cachedPrimaryKey = convertString;
        // Because the key is cached once built, later calls return this string even if hardware
        // values change while the process runs.
        return convertString;
    }

    /// <summary>
    /// Like GetPrimaryHardwareKey, but MacAddressHash is not used and the fourth input is fixed at
    /// 0. The &lt;&lt;24 term therefore carries WmiPropertyHashTolerant and the &lt;&lt;32 term
    /// adds nothing. It keeps its own cache, cachedSecondaryKey.
    /// </summary>
    internal static string GetSecondaryHardwareKey() {
        if (string.IsNullOrEmpty(cachedSecondaryKey) == false) {
            return cachedSecondaryKey;
        }

        // A simpler routine to divide our machine key by 10!!
        long machineKey = 0;           
        try {
            int prim = 0;
            int hardDiskSerial = 0;
            int motherBoardSerial = 0; 
            int cpuSerial = 0;
            hardDiskSerial =  HardwareFingerprint.VolumeSerialHash(null);
            prim = HardwareFingerprint.WmiPropertyHash();
            cpuSerial = HardwareFingerprint.WmiPropertyHashTolerant();
            motherBoardSerial =  0;
            long hardDiskSerial64 = hardDiskSerial;
            long cpuSerial64 = prim;
            long motherBoardSerial64 = cpuSerial;
            long systemSerial64 = motherBoardSerial;

            machineKey = hardDiskSerial64 + cpuSerial64 + motherBoardSerial64 +
                systemSerial64;
            machineKey = Math.Abs(machineKey) +
                Math.Abs(hardDiskSerial64 << 8);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(cpuSerial64 << 16);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(motherBoardSerial64 << 24);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(systemSerial64 << 32);
            machineKey = Math.Abs(machineKey);
        }
        catch (System.Exception inner) {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158624884), inner);
            machineKey = 0;
        }

        // Check for passed!
        if (machineKey <= 0)
        {
            // Fetch in traditional manner
            long folderCount = 0;
            // Reached after an exception or a non-positive mix. Averages three folders including
            // the desktop folder, which belongs to the current user profile.
            string[] folderChecks = new string[] {
            System.Environment.SystemDirectory,
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.System),
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.DesktopDirectory)
            };
            machineKey = 0;
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    folderCount += 1;
                }
            }
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    System.IO.DirectoryInfo info =
                        new System.IO.DirectoryInfo(s);
                    long created = info.CreationTimeUtc.Ticks;
                    machineKey += (created / folderCount);
                }
            }
        }

        // Convert now
        string convertChars = StringResources.DecodeString(-1158620514);
        string convertString = string.Empty;
        while (true) {
            long savedValue = machineKey;
            while (machineKey > 0) {
                convertString = convertString +
                    convertChars[(int)(machineKey %
                    convertChars.Length)];
                machineKey /= convertChars.Length;
            }
            if (convertString.Length < 16) {
                // Retry
                machineKey = savedValue * 7;
                if (machineKey < 0) {
                    machineKey *= -1;
                }
            }
            else {
                break;
            }
        }

        // Check to force shorten
        if (convertString.Length > 16) {
            convertString = convertString.Substring(0, 16);
        }

        // Set as a cached instance
        cachedSecondaryKey = convertString;

        return convertString;
    }

    /// <summary>
    /// Same mixing with MachineIdByCreationTime in place of the volume hash and a zero fourth term.
    /// The result goes into cachedMachineKey, the field also read by BuildMachineKey(false) and
    /// GetTertiaryKeyFromDisks. Whichever of the three fills it first decides what the other two
    /// return.
    /// </summary>
    internal static string GetTertiaryHardwareKey() {
        if (string.IsNullOrEmpty(cachedMachineKey) == false) {
            return cachedMachineKey;
        }

        // A simpler routine to divide our machine key by 10!!
        long machineKey = 0;        
        try {
            int pagingSerial = 0;
            int hardDiskSerial = 0;
            int motherBoardSerial = 0;
            int cpuSerial = 0;            
            hardDiskSerial = HardwareFingerprint.MachineIdByCreationTime();
            pagingSerial = HardwareFingerprint.WmiPropertyHash();
            cpuSerial = HardwareFingerprint.WmiPropertyHashTolerant();
            motherBoardSerial = 0;
            long hardDiskSerial64 = hardDiskSerial;
            long physicalSerial64 = pagingSerial;
            long cpuSerial64 = cpuSerial;
            long motherBoardSerial64 = motherBoardSerial;

            machineKey = hardDiskSerial64 + physicalSerial64 + cpuSerial64 +
                motherBoardSerial64;
            machineKey = Math.Abs(machineKey) +
                Math.Abs(hardDiskSerial64 << 8);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(physicalSerial64 << 16);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(cpuSerial64 << 24);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(motherBoardSerial64 << 32);
            machineKey = Math.Abs(machineKey);
        }
        catch (System.Exception inner) {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158624884), inner);
            machineKey = 0;
        }

        // Check for passed!
        if (machineKey <= 0) {
            // Fetch in traditional manner
            long folderCount = 0;
            string[] folderChecks = new string[] {
            System.Environment.SystemDirectory,
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.System),
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.DesktopDirectory)
        };
            machineKey = 0;
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    folderCount += 1;
                }
            }
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    System.IO.DirectoryInfo info =
                        new System.IO.DirectoryInfo(s);
                    long created = info.CreationTimeUtc.Ticks;
                    machineKey += (created / folderCount);
                }
            }
        }

        // Convert now
        string convertChars = StringResources.DecodeString(-1158620514);
        string convertString = string.Empty;
        while (true) {
            long savedValue = machineKey;
            while (machineKey > 0) {
                convertString = convertString +
                    convertChars[(int)(machineKey %
                    convertChars.Length)];
                machineKey /= convertChars.Length;
            }
            if (convertString.Length < 16) {
                // Retry
                machineKey = savedValue * 7;
                if (machineKey < 0) {
                    machineKey *= -1;
                }
            }
            else {
                break;
            }
        }

        // Check to force shorten
        if (convertString.Length > 16) {
            convertString = convertString.Substring(0, 16);
        }

        // Set as a cached instance
        cachedMachineKey = convertString;

        return convertString;
    }

    /// <summary>
    /// With Flag true, builds a fresh key and neither reads nor writes cachedMachineKey. With Flag
    /// false, returns the shared cache when set and fills it otherwise. Flag is also passed on to
    /// MachineIdWithFallback.
    /// </summary>
    internal static string BuildMachineKey(bool Flag) {
        if (Flag == false && (string.IsNullOrEmpty(cachedMachineKey) == false))
        {
            return cachedMachineKey;
        }

        // A simpler routine to divide our machine key by 10!!
        long machineKey = 0;
        try {
            int hardDiskSerial = 0;
            int motherBoardSerial = 0;
            int cpuSerial = 0;
            int biosSerial = 0;
            hardDiskSerial = HardwareFingerprint.MachineIdWithFallback(Flag);
            cpuSerial = HardwareFingerprint.WmiPropertyHash();
            motherBoardSerial = HardwareFingerprint.WmiPropertyHashTolerant();
            biosSerial = 0;
            long hardDiskSerial64 = hardDiskSerial;
            long cpuSerial64 = cpuSerial;
            long motherBoardSerial64 = motherBoardSerial;
            long biosSerial64 = biosSerial;

            // Same shift-and-add mixing as the other builders. The zero fourth term makes the <<32
            // step add nothing.
            machineKey = hardDiskSerial64 + cpuSerial64 + motherBoardSerial64 +
                biosSerial64;
            machineKey = Math.Abs(machineKey) +
                Math.Abs(hardDiskSerial64 << 8);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(cpuSerial64 << 16);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(motherBoardSerial64 << 24);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(biosSerial64 << 32);
            machineKey = Math.Abs(machineKey);
        }
        catch (System.Exception inner) {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158624884), inner);
            machineKey = 0;
        }

        // Check for passed!
        if (machineKey <= 0) {
            // Fetch in traditional manner
            long folderCount = 0;
            // Runs after an exception or a non-positive mix: the average creation time of up to
            // three folders, each tick count divided by the number present.
            string[] folderChecks = new string[] {
            System.Environment.SystemDirectory,
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.System),
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.DesktopDirectory)
        };
            machineKey = 0;
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    folderCount += 1;
                }
            }
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    System.IO.DirectoryInfo info =
                        new System.IO.DirectoryInfo(s);
                    long created = info.CreationTimeUtc.Ticks;
                    machineKey += (created / folderCount);
                }
            }
        }

        // Codes above 75 rescale by ProductCode / (ProductCode - 7), with integer division first.
        // For code 80 and key 1000: 1000 / 73 = 13, then 13 * 80 = 1040. The divisor is at least
        // 69 here, so it is never zero.
        if (ProductCode > 75) {
            try {
                machineKey = (machineKey / (ProductCode - 7) * ProductCode);
            }
            catch { }
                // Ignore
        }

        // Convert now
        string convertChars = StringResources.DecodeString(-1158620514);
        string convertString = string.Empty;
        // Same base conversion and times-7 padding loop as BuildHardwareKey, followed by the cut
        // to 16 characters.
        while (true) {
            long savedValue = machineKey;
            while (machineKey > 0) {
                convertString = convertString +
                    convertChars[(int)(machineKey %
                    convertChars.Length)];
                machineKey /= convertChars.Length;
            }
            if (convertString.Length < 16) {
                // Retry
                machineKey = savedValue * 7;
                if (machineKey < 0) {
                    machineKey *= -1;
                }
            }
            else {
                break;
            }
        }

        // Check to force shorten
        if (convertString.Length > 16) {
            convertString = convertString.Substring(0, 16);
        }

        // Set as a cached instance
        if (Flag == false) {
            // Only the Flag false path writes the shared cache.
            cachedMachineKey = convertString;
        }

        return convertString;
    }

    /// <summary>
    /// Variant of GetTertiaryHardwareKey that uses MachineIdByTrimmedCreationTime and adds
    /// BuildMachineKey's rescaling for codes above 75. It reads and writes the same
    /// cachedMachineKey, so an earlier call to either of the others makes this return their key
    /// without computing.
    /// </summary>
    internal static string GetTertiaryKeyFromDisks() {
        if (string.IsNullOrEmpty(cachedMachineKey) == false) {
            return cachedMachineKey;
        }

        // A simpler routine to divide our machine key by 10!!
        long machineKey = 0;
        try {
            int pagingSerial = 0;
            int hardDiskSerial = 0;
            int motherBoardSerial = 0;
            int cpuSerial = 0;
            hardDiskSerial = HardwareFingerprint.MachineIdByTrimmedCreationTime();
            pagingSerial = HardwareFingerprint.WmiPropertyHash();
            cpuSerial = HardwareFingerprint.WmiPropertyHashTolerant();
            motherBoardSerial = 0;
            long hardDiskSerial64 = hardDiskSerial;
            long physicalSerial64 = pagingSerial;
            long cpuSerial64 = cpuSerial;
            long motherBoardSerial64 = motherBoardSerial;

            machineKey = hardDiskSerial64 + physicalSerial64 + cpuSerial64 +
                motherBoardSerial64;
            machineKey = Math.Abs(machineKey) +
                Math.Abs(hardDiskSerial64 << 8);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(physicalSerial64 << 16);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(cpuSerial64 << 24);
            machineKey = Math.Abs(machineKey) +
                Math.Abs(motherBoardSerial64 << 32);
            machineKey = Math.Abs(machineKey);
        }
        catch (System.Exception inner) {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158624884), inner);
            machineKey = 0;
        }

        // Check for passed!
        if (machineKey <= 0) {
            // Fetch in traditional manner
            long folderCount = 0;
            string[] folderChecks = new string[] {
            System.Environment.SystemDirectory,
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.System),
            System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.DesktopDirectory)
        };
            machineKey = 0;
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    folderCount += 1;
                }
            }
            foreach (string s in folderChecks) {
                if (System.IO.Directory.Exists(s) == true) {
                    System.IO.DirectoryInfo info =
                        new System.IO.DirectoryInfo(s);
                    long created = info.CreationTimeUtc.Ticks;
                    machineKey += (created / folderCount);
                }
            }
        }

        // Same integer rescaling as BuildMachineKey: code 76 turns 1000 into 1000 / 69 * 76 = 14 *
        // 76 = 1064.
        if (ProductCode > 75) {
            try {
                machineKey = (machineKey / (ProductCode - 7) * ProductCode);
            }
            catch { }
            // Ignore
        }

        // Convert now
        string convertChars = StringResources.DecodeString(-1158620514);
        string convertString = string.Empty;
        while (true) {
            long savedValue = machineKey;
            while (machineKey > 0) {
                convertString = convertString +
                    convertChars[(int)(machineKey %
                    convertChars.Length)];
                machineKey /= convertChars.Length;
            }
            if (convertString.Length < 16) {
                // Retry
                machineKey = savedValue * 7;
                if (machineKey < 0) {
                    machineKey *= -1;
                }
            }
            else {
                break;
            }
        }

        // Check to force shorten
        if (convertString.Length > 16) {
            convertString = convertString.Substring(0, 16);
        }

        // Set as a cached instance
        cachedMachineKey = convertString;

        return convertString;
    }


    /// <summary>
    /// machineID is the signed text, signedClientResult its Base64 signature, publicKeyXML Base64
    /// of ASCII RSA key XML. Returns whether the RSA signature over the text's ASCII bytes verifies
    /// with SHA1. Any exception, such as malformed Base64, bad key XML or a null argument, is
    /// logged and gives false.
    /// </summary>
    public static bool VerifySignature(string machineID,
                            string signedClientResult,
                            string publicKeyXML) {
        bool result = false;
        try {
            // First, let us convert back the RSA Xml
            publicKeyXML =
                            System.Text.Encoding.ASCII.GetString(
                                            System.Convert.FromBase64String(
                                            publicKeyXML));

            // Now, convert the Base64 Encoded hashedData to bytes
            byte[] signedHashValue = System.Convert.FromBase64String(
                                            signedClientResult);
            // ASCII encoding turns non-ASCII characters into '?', so the signed text must be plain
            // ASCII to match the signer's bytes.
            byte[] originalData =
                                System.Text.Encoding.ASCII.GetBytes(
                                        machineID);

            // Create a new instance of RSACryptoServiceProvider.
            System.Security.Cryptography.RSACryptoServiceProvider rsa =
                                    new System.Security.Cryptography.
                                    RSACryptoServiceProvider();
            // Verifying needs only the public parts of the key, modulus and exponent, so no
            // private key has to be present in the XML.
            rsa.FromXmlString(publicKeyXML);
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158624836));

            // Verify the data using the signature.
            result = rsa.VerifyData(originalData,
                                new System.Security.Cryptography.
                                SHA1CryptoServiceProvider(),
                                signedHashValue);
            Diagnostics.Log(TraceCategory.Info, StringResources.DecodeString(-1158624678));
        }
        catch (System.Exception inner) {
            Diagnostics.LogMessageException(StringResources.DecodeString(-1158624642), inner);
            result = false;
        }

        // All done
        return result;
    }
    
    /// <summary>
    /// Sends data as the request body and returns the whole response as text. Every exception
    /// returns null, including the WebException that GetResponse raises for a non-success HTTP
    /// status and the one a null data array causes.
    /// </summary>
    private static string PostData(string url, byte[] data) {
        try {
            // POST Data!
            System.Net.HttpWebRequest wr =
                    (System.Net.HttpWebRequest)
                    System.Net.WebRequest.Create(url);
            // Method and content type come from resources.
            wr.Method = StringResources.DecodeString(-1158669621);
            wr.ContentType =   
                StringResources.DecodeString(-1158670485);            
            // ContentLength is set from data.Length before GetRequestStream, because
            // HttpWebRequest refuses changes to it once the request stream has been obtained.
            wr.ContentLength = data.Length;
            System.IO.Stream st = wr.GetRequestStream();
            st.Write(data, 0, data.Length);

            // Receive the response
            System.Net.HttpWebResponse resp =
                (System.Net.HttpWebResponse)wr.GetResponse();

            // Now write out to the content stream
            System.IO.StreamReader sr =
                    new System.IO.StreamReader(resp.GetResponseStream());

            // Write out now!
            string finalResult = sr.ReadToEnd();

            // Done!
            return finalResult;
        }
        catch {            
            return null;
        }
    }
}
