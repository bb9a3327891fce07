/*
 * Derives a hardware-bound identifier and checks a license key file against it. Each identifier
 * comes from the first non-empty source in a fixed order: baseboard serial, processor id, physical
 * media serial, then the current Windows account domain SID. The chosen text is run through Crc32
 * and uppercased. GetMachineIdentifier uses the CRC text as is to name the license file.
 * GetAppIdentifier and IsRegistred pad or cut it to 20 characters and prefix AppCode and the
 * assembly version. ValidateLicense decodes the 40-character key with DecodeLicenseKey and
 * compares parts of it with that prefixed identifier.
 */
using ExternalAccountancy.Utils;
using System;
using System.IO;
using System.Security.Principal;
namespace ExternalAccountancy.Dao
{
    public class DaoRegistration
    {
        /// <summary>
        /// Prefixes every application identifier and must equal the first seven decoded characters
        /// of a full license. Its lowercase form also starts the license file name.
        /// </summary>
        public static string AppCode = "ACIMPRT";
        /// <summary>
        /// Set to true by ValidateLicense whenever the decoded date field does not start with "R",
        /// even when the key is then rejected.
        /// </summary>
        public static bool IsDemoVersion = false;
        /// <summary>
        /// Set by ValidateLicense from decoded characters 28 to 30 of an "R" key. It is assigned
        /// before the key's other checks, so it is set even when the key fails them.
        /// </summary>
        public static string ExtraData = null;
        /// <summary>
        /// When true, IsRegistred returns true without reading hardware or any license file.
        /// </summary>
        public static bool SkipValidation = false;

        /// <summary>
        /// This is the same compile date that ValidateLicense measures a full license's expiry
        /// against.
        /// </summary>
        public static DateTime ReleaseDate
        {
            get { return DaoLinkerInfo.CompileDate; }
        }

        public static string GetAppIdentifier()
        {
            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty);

            string AppIdentifier = "";
            System.Management.ManagementObjectCollection mbsList = null;

            Crc32 crc32 = new Crc32();


            string hddSerialNumber;

            #region ********************* Płyta główna ******************

            // Takes the first baseboard whose trimmed SerialNumber is non-empty. Null or blank
            // entries are skipped, so an empty hddSerialNumber afterwards means no usable serial
            // was found.
            System.Management.ManagementObjectSearcher mbs = new System.Management.ManagementObjectSearcher("Select * From Win32_BaseBoard");


            mbsList = mbs.Get();
            hddSerialNumber = string.Empty;

            foreach (System.Management.ManagementObject mo in mbsList)
            {
                if (mo["SerialNumber"] == null)
                    continue;

                hddSerialNumber = mo["SerialNumber"].ToString().Trim();
                if (hddSerialNumber == string.Empty)
                    continue;

                // The CRC text is padded with '0' to 20 characters and then cut to 20. If the
                // formatted CRC has 8 characters, 12 zeros are appended.
                hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');

                if (hddSerialNumber.Length > 20)
                {
                    hddSerialNumber = hddSerialNumber.Substring(0, 20);
                }
                AppIdentifier = hddSerialNumber.ToUpper();
                break;
            }
            #endregion

            // Each fallback runs only while hddSerialNumber is still empty, so the earliest source
            // that yields a value wins.
            if (hddSerialNumber == string.Empty)
            {
                #region ********************* Procesor ******************

                mbs = new System.Management.ManagementObjectSearcher("Select * From Win32_Processor");
                mbsList = mbs.Get();
                hddSerialNumber = string.Empty;


                foreach (System.Management.ManagementObject mo in mbsList)
                {
                    if (mo["ProcessorId"] == null)
                        continue;

                    hddSerialNumber = mo["ProcessorId"].ToString().Trim();
                    if (hddSerialNumber == string.Empty)
                        continue;

                    hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');

                    if (hddSerialNumber.Length > 20)
                    {
                        hddSerialNumber = hddSerialNumber.Substring(0, 20);
                    }
                    AppIdentifier = hddSerialNumber.ToUpper();
                    break;
                }
                #endregion
            }

            if (hddSerialNumber == string.Empty)
            {
                #region ********************* Nośnik fizyczny ******************

                mbs = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                mbsList = mbs.Get();
                hddSerialNumber = string.Empty;

                foreach (System.Management.ManagementObject mo in mbsList)
                {
                    if (mo["SerialNumber"] == null)
                        continue;

                    hddSerialNumber = mo["SerialNumber"].ToString().Trim();
                    if (hddSerialNumber == string.Empty)
                        continue;

                    hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');

                    if (hddSerialNumber.Length > 20)
                    {
                        hddSerialNumber = hddSerialNumber.Substring(0, 20);
                    }
                    AppIdentifier = hddSerialNumber;
                    break;
                }
                #endregion
            }

            // The account domain SID of the current user is used only when none of the three
            // hardware queries produced a value.
            if (hddSerialNumber == string.Empty)
            {
                var id = WindowsIdentity.GetCurrent();

                if (id != null && id.User.AccountDomainSid != null)
                {
                    hddSerialNumber = id.User.AccountDomainSid.ToString().Trim();


                    hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');

                    if (hddSerialNumber.Length > 20)
                    {
                        hddSerialNumber = hddSerialNumber.Substring(0, 20);
                    }
                    AppIdentifier = hddSerialNumber.ToUpper();
                }

            }

            // As a last resort the CRC of the empty string is used, so the hardware part still has
            // 20 characters.
            if (hddSerialNumber == string.Empty)
            {

                hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');
                AppIdentifier = hddSerialNumber.ToUpper();
            }
            // With a four-digit version the hardware part starts at index 11. ValidateLicense
            // relies on this when it compares characters 11 to 27 and the first 28.
            AppIdentifier = AppCode + version + AppIdentifier;
            return AppIdentifier;
        }

        /// <summary>
        /// Uses the same source order as GetAppIdentifier but keeps the CRC text without padding or
        /// cutting. The result forms part of the license file name.
        /// </summary>
        public static string GetMachineIdentifier()
        {
            string machine = "";
            System.Management.ManagementObjectCollection mbsList = null;

            Crc32 crc32 = new Crc32();


            string hddSerialNumber;

            #region ********************* Płyta główna ******************

            System.Management.ManagementObjectSearcher mbs = new System.Management.ManagementObjectSearcher("Select * From Win32_BaseBoard");
            mbsList = mbs.Get();
            hddSerialNumber = string.Empty;

            foreach (System.Management.ManagementObject mo in mbsList)
            {
                if (mo["SerialNumber"] == null)
                    continue;

                hddSerialNumber = mo["SerialNumber"].ToString().Trim();
                if (hddSerialNumber == string.Empty)
                    continue;

                // No PadRight or Substring is applied here, so the name part has whatever length
                // FormatCRC32Result returns.
                hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper();
                machine = hddSerialNumber.ToUpper();
                break;
            }
            #endregion

            if (hddSerialNumber == string.Empty)
            {
                #region ********************* Procesor ******************

                mbs = new System.Management.ManagementObjectSearcher("Select * From Win32_Processor");
                mbsList = mbs.Get();
                hddSerialNumber = string.Empty;


                foreach (System.Management.ManagementObject mo in mbsList)
                {
                    if (mo["ProcessorId"] == null)
                        continue;

                    hddSerialNumber = mo["ProcessorId"].ToString().Trim();
                    if (hddSerialNumber == string.Empty)
                        continue;

                    hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper();
                    machine = hddSerialNumber.ToUpper();
                    break;
                }
                #endregion
            }

            if (hddSerialNumber == string.Empty)
            {
                #region ********************* Nośnik fizyczny ******************

                mbs = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                mbsList = mbs.Get();
                hddSerialNumber = string.Empty;

                foreach (System.Management.ManagementObject mo in mbsList)
                {
                    if (mo["SerialNumber"] == null)
                        continue;

                    hddSerialNumber = mo["SerialNumber"].ToString().Trim();
                    if (hddSerialNumber == string.Empty)
                        continue;

                    hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper();
                    machine = hddSerialNumber;
                    break;
                }
                #endregion
            }

            if (hddSerialNumber == string.Empty)
            {
                var id = WindowsIdentity.GetCurrent();

                if (id != null && id.User.AccountDomainSid != null)
                {
                    hddSerialNumber = id.User.AccountDomainSid.ToString().Trim();


                    hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper();

                    machine = hddSerialNumber.ToUpper();
                }

            }

            if (hddSerialNumber == string.Empty)
            {

                hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper();
                machine = hddSerialNumber.ToUpper();
            }

            return machine;
        }

        /// <summary>
        /// Returns true when validation is skipped. Otherwise it returns false when no license file
        /// exists for this machine, or else the result of ValidateLicense. As a side effect it
        /// creates the Local folder beside the executing assembly if it is missing.
        /// </summary>
        public static bool IsRegistred()
        {
            if (SkipValidation) return true;
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            FileInfo exeInfo = new FileInfo(asm.Location);

            string machine = GetMachineIdentifier();

            if (!Directory.Exists(exeInfo.DirectoryName + @"\Local"))
                Directory.CreateDirectory(exeInfo.DirectoryName + @"\Local");

            // The path is the assembly folder, then Local, then the lowercase AppCode, an
            // underscore, the machine identifier and ".lic".
            string keyPath = exeInfo.DirectoryName + @"\Local\" + AppCode.ToLower() + "_" + machine + ".lic";

            
            if (File.Exists(keyPath))
            {
                Crc32 crc32 = new Crc32();
                StreamReader st = new StreamReader(keyPath);
                // The whole file content is the key. ValidateLicense accepts only exactly 40
                // characters, so a trailing line break makes the key fail.
                string licenseKey = st.ReadToEnd();
                st.Close();
                #region Generowanie klucza rejestrującego
                // Builds the padded identifier inline, using the same source order and
                // 20-character rule as GetAppIdentifier.
                string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty);

                System.Management.ManagementObjectCollection mbsList = null;

                #region ********************* Płyta główna ******************


                System.Management.ManagementObjectSearcher mbs = new System.Management.ManagementObjectSearcher("Select * From Win32_BaseBoard");
                mbsList = mbs.Get();
                string AppIdentifier = string.Empty;
                string hddSerialNumber = string.Empty;

                foreach (System.Management.ManagementObject mo in mbsList)
                {
                    if (mo["SerialNumber"] == null)
                        continue;

                    hddSerialNumber = mo["SerialNumber"].ToString().Trim();
                    if (hddSerialNumber == string.Empty)
                        continue;

                    hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');

                    if (hddSerialNumber.Length > 20)
                    {
                        hddSerialNumber = hddSerialNumber.Substring(0, 20);
                    }
                    AppIdentifier = AppCode + version + hddSerialNumber.ToUpper();
                    break;
                }
                #endregion

                if (hddSerialNumber == string.Empty)
                {
                    #region ********************* Procesor ******************

                    mbs = new System.Management.ManagementObjectSearcher("Select * From Win32_Processor");
                    mbsList = mbs.Get();
                    hddSerialNumber = string.Empty;


                    foreach (System.Management.ManagementObject mo in mbsList)
                    {
                        if (mo["ProcessorId"] == null)
                            continue;

                        hddSerialNumber = mo["ProcessorId"].ToString().Trim();
                        if (hddSerialNumber == string.Empty)
                            continue;

                        hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');

                        if (hddSerialNumber.Length > 20)
                        {
                            hddSerialNumber = hddSerialNumber.Substring(0, 20);
                        }
                        AppIdentifier = AppCode + version + hddSerialNumber.ToUpper();
                        break;
                    }
                    #endregion
                }

                if (hddSerialNumber == string.Empty)
                {
                    #region ********************* Nośnik fizyczny ******************

                    mbs = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
                    mbsList = mbs.Get();
                    hddSerialNumber = string.Empty;

                    foreach (System.Management.ManagementObject mo in mbsList)
                    {
                        if (mo["SerialNumber"] == null)
                            continue;

                        hddSerialNumber = mo["SerialNumber"].ToString().Trim();
                        if (hddSerialNumber == string.Empty)
                            continue;

                        hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');

                        if (hddSerialNumber.Length > 20)
                        {
                            hddSerialNumber = hddSerialNumber.Substring(0, 20);
                        }
                        AppIdentifier = AppCode + version + hddSerialNumber.ToUpper();
                        break;
                    }
                    #endregion
                }

                if (hddSerialNumber == string.Empty)
                {
                    var id = WindowsIdentity.GetCurrent();

                    if (id != null && id.User.AccountDomainSid != null)
                    {
                        hddSerialNumber = id.User.AccountDomainSid.ToString().Trim();


                        hddSerialNumber = Crc32.FormatCRC32Result(crc32.CRC(hddSerialNumber)).ToUpper().PadRight(20, '0');

                        if (hddSerialNumber.Length > 20)
                        {
                            hddSerialNumber = hddSerialNumber.Substring(0, 20);
                        }
                        AppIdentifier = AppCode + version + hddSerialNumber.ToUpper();
                    }

                }

                if (hddSerialNumber == string.Empty)
                {

                    AppIdentifier = AppCode + version + hddSerialNumber.ToUpper().PadRight(20, '0');
                }
                #endregion


                // The file's key is checked against the identifier just built for this machine.
                return ValidateLicense(licenseKey, AppIdentifier);
            }
            return false;
        }

        /// <summary>
        /// A key must be 40 characters long and decodes to 39. Decoded characters 31 to 38 form the
        /// date field. An "R" date marks a full license, and any other date field is handled as a
        /// time-limited one.
        /// </summary>
        public static bool ValidateLicense(string licenseKey, string regKey)
        {
            if (licenseKey.Length != 40)
                return false;

            string decoded = DecodeLicenseKey(licenseKey);

            string expirationDateStr = decoded.Substring(31, 8);
            DateTime version = DaoLinkerInfo.CompileDate; //Version is the time when libs were compiled
            DateTime expirationDate = DateTime.Now;
            
            bool isDemoVersion = false;

            // A full license's year is "2" followed by three digits, then two-digit month and day.
            // Non-numeric parts make Convert.ToInt32 throw here, since only the other branch
            // catches errors.
            if (expirationDateStr.StartsWith("R"))
            {
                expirationDate = new DateTime(Convert.ToInt32("2" + expirationDateStr.Substring(1, 3)),
                    Convert.ToInt32(expirationDateStr.Substring(4, 2)),
                    Convert.ToInt32(expirationDateStr.Substring(6, 2)), 0, 0, 0);


                ExtraData = decoded.Substring(28, 3);

                // The first seven decoded characters must equal AppCode. Characters 11 to 27 must
                // equal the same slice of regKey, which is the first 17 hardware characters when
                // the version has four digits.
                if (decoded.Substring(0, 7) != AppCode)
                    return false;

                string appid = decoded.Substring(11, 17);

                if (appid != regKey.Substring(11, 17))
                    return false;

                    // The key stays valid for libraries compiled up to one year after its date,
                    // whatever the current clock shows.
                    if (expirationDate.AddYears(1) > version)
                        return true;

                return false;

                    
            }

            else
            {
                IsDemoVersion = true;
                // A time-limited key stores its date as yyyyMMdd and expires at 23:59:59 on that
                // day. A date that does not parse rejects the key.
                expirationDateStr = decoded.Substring(31, 8);
                DateTime expDate = DateTime.MinValue;
                try
                {
                    expDate = new DateTime(
                       Convert.ToInt32(expirationDateStr.Substring(0, 4)),
                       Convert.ToInt32(expirationDateStr.Substring(4, 2)),
                       Convert.ToInt32(expirationDateStr.Substring(6, 2)), 23, 59, 59);
                }
                catch
                {
                    return false;
                }
                // The first 28 decoded characters must match regKey. The current time must also
                // fall within the window ending at expDate and starting 30 days and 23 hours
                // earlier.
                if (decoded.Substring(0, 28) == regKey.Substring(0, 28) && expDate > DateTime.Now &&
                    expDate.AddDays(-30).AddHours(-23) < DateTime.Now)
                {
                    // Opening the key for writing under HKLM depends on the process having write
                    // access there.
                    var key = Microsoft.Win32.Registry.LocalMachine;
                    var software = key.OpenSubKey(@"SOFTWARE\Microsoft\", true);

                    var software2 = software.CreateSubKey("MSHONETAPP");
                    if (software2 != null)
                    {
                        string keyName = string.Empty;
                        // The registry value name is the license key reversed. For example, "ABC"
                        // becomes "CBA".
                        for (int i = licenseKey.Length - 1; i >= 0; i--)
                        {
                            keyName += licenseKey.Substring(i, 1);
                        }

                        // On first use the current day is stored as yyyyMMdd and the key is
                        // accepted.
                        if (software2.GetValue(keyName) == null)
                        {
                            software2.SetValue(keyName, DateTime.Now.ToString("yyyyMMdd"),
                                Microsoft.Win32.RegistryValueKind.String);
                            software.Close();
                            software2.Close();

                            return true;
                        }
                        else
                        {
                            var dateString = software2.GetValue(keyName).ToString();
                            var prevDate = new DateTime(Convert.ToInt32(dateString.Substring(0, 4)),
                                Convert.ToInt32(dateString.Substring(4, 2)), Convert.ToInt32(dateString.Substring(6, 2)),
                                0, 0, 0);

                            // A stored day later than the current time means the clock is behind
                            // the last recorded use, and the key is rejected. Otherwise the stored
                            // day is moved forward to today.
                            if (prevDate > DateTime.Now)
                            {
                                software2.Close();
                                software.Close();
                                return false;
                            }

                            software2.SetValue(keyName, DateTime.Now.ToString("yyyyMMdd"),
                                Microsoft.Win32.RegistryValueKind.String);
                            software2.Close();
                            software.Close();
                            return true;
                        }
                    }
                    else
                    {
                        // If CreateSubKey gives null, the key is accepted without any registry
                        // record.
                        software.Close();
                        return true;
                    }

                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The last character seeds RandomLCG and is not part of the output. For each of the other
        /// positions, a pair of different indices is drawn, and the swaps are then applied from the
        /// last pair to the first. This undoes swaps applied in forward order from the same list.
        /// Each character is then mapped through getCharByPos with its index, giving one fewer
        /// character than the input.
        /// </summary>
        public static string DecodeLicenseKey(string licenceKey)
        {
            var lic = licenceKey;

            int licLen = lic.Length;
            char[] licArr = lic.ToCharArray();
            char[] outArr = new char[licLen - 1];
            RandomLCG rand = new RandomLCG(licArr[licLen - 1]);

            int[,] pos = new int[licLen - 1, 2];
            for (int i = 0; i < licLen - 1; i++)
            {
                int y = rand.Next(0, licLen - 2);
                int x = y;
                // The loop redraws until the second index differs from the first, so every pair is
                // a real swap.
                while (y == x)
                {
                    x = rand.Next(0, licLen - 2);
                }

                pos[i, 0] = y;
                pos[i, 1] = x;

            }


            for (int i = licLen - 2; i >= 0; i--)
            {
                int x = pos[i, 0];
                int y = pos[i, 1];
                char tmp = licArr[y];
                licArr[y] = licArr[x];
                licArr[x] = tmp;
            }

            for (int i = 0; i < licLen - 1; i++)
            {
                outArr[i] = getCharByPos(licArr[i], i);
            }

            return new string(outArr);
        }

        /// <summary>
        /// Finds the input character's index in the 36-entry table and draws a shift from a
        /// RandomLCG seeded with the position. It then steps back by that shift, wrapping below
        /// zero by adding 36. For example, index 5 with shift 8 gives delta -3 and result index 33.
        /// </summary>
        static char getCharByPos(char input, int pos)
        {
            var tmp = new char[]
            {
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
                'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M',
                'N', 'O', 'P', 'R', 'S', 'T', 'Q', 'U', 'V', 'X', 'Y', 'W', 'Z'
            };

            int tmpCharPos = getTmpCharPos(input, tmp);

            int newPos = 0;
            RandomLCG r = new RandomLCG(pos);
            var random = r.Next(1, 34);
            // A zero shift returns the input character unchanged, even when it is not in the
            // table.
            if (random == 0)
            {
                return input;
            }
            else
            {
                int delta = tmpCharPos - random;

                if (delta == 0)
                {
                    newPos = 0;
                }
                else if (delta < 0)
                {
                    newPos = 36 - Math.Abs(delta);
                }
                else if (delta > 35)
                {
                    newPos = delta - 36;
                }
                else
                {
                    newPos = tmpCharPos - random;
                }
            }
            return tmp[newPos];
        }

        /// <summary>
        /// Returns the index of the character in the table. A character that is not present returns
        /// 0, the same as the first entry.
        /// </summary>
        static int getTmpCharPos(char input, char[] tmp)
        {
            for (int i = 0; i < tmp.Length; i++)
            {
                if (input == tmp[i])
                {
                    return i;
                }

            }
            return 0;
        }

        /// <summary>
        /// Returns the date of a full "R" license. It returns DateTime.MinValue for a key whose
        /// length is not 40 or whose date field is not "R". It does not check the key against this
        /// machine or AppCode.
        /// </summary>
        public static DateTime GetLicenseDate(string licenseKey)
        {
            if (licenseKey.Length != 40)
                return DateTime.MinValue;

            string decoded = DecodeLicenseKey(licenseKey);

            string expirationDateStr = decoded.Substring(31, 8);

            if (expirationDateStr.StartsWith("R"))
            {
                 return new DateTime(Convert.ToInt32("2" + expirationDateStr.Substring(1, 3)),
                    Convert.ToInt32(expirationDateStr.Substring(4, 2)),
                    Convert.ToInt32(expirationDateStr.Substring(6, 2)), 0, 0, 0);
            }

            return DateTime.MinValue;

        }


    }
}
