/*
 * Keeps a user name, password, default album name and a save-credentials flag for the current
 * Windows user under one HKEY_CURRENT_USER subkey. The name and password are stored as byte blobs
 * protected with DPAPI in CurrentUser scope, so only that Windows account can unprotect them,
 * while the album name and flag are stored as plain values. The constructor reads the key,
 * creating it with placeholder values when it is absent. The windows set the properties and then
 * call storeData, which writes the credentials only while the flag is on.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace FillMyMug
{
    /// <summary>
    /// Holds the per-user upload settings. They are loaded from the current user's registry key on
    /// construction and written back by storeData, which OK calls, and again when the object is
    /// finalized.
    /// </summary>
    public class ConfigurationInformation
    {
        private static readonly string subkeyLocation = @"Software\Veldavo\FillMyMug";

        /// <summary>
        /// Passed as the entropy to every Protect and Unprotect call; a blob can only be read back
        /// with the same bytes, so changing this makes stored names and passwords fail to
        /// unprotect.
        /// </summary>
        private static byte[] saltString = new byte[] { 0, 0, 0, 0, 0, 0 };

        private bool _saveUserLoginInfo;
        private string _userName = "";
        private string _userPassword = "";
        /// <summary>
        /// The same literal is the fallback in retrieveData, both on first run and when the album
        /// value is missing, so all three copies must match.
        /// </summary>
        private string _userDefaultAlbum = "Default Fill My Mug Album";
        

        public ConfigurationInformation()
        {
            retrieveData();
        }

        /// <summary>
        /// Stores the values once more. OK has stored them already, and a throw here would end the
        /// process.
        /// </summary>
        ~ConfigurationInformation()
        {
            try
            {
                storeData();
            }
            catch
            {
            }
        }

        public bool saveUserLoginInfo
        {
            get
            {
                return _saveUserLoginInfo;
            }
            set
            {
                _saveUserLoginInfo = value;
            }
        }


        public string userName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }


        public string userPassword
        {
            get
            {
                return _userPassword;
            }
            set
            {
                _userPassword = value;
            }
        }

        public string defaultAlbum
        {
            get
            {
                return _userDefaultAlbum;
            }
            set
            {
                _userDefaultAlbum = value;
            }
        }

        private void retrieveData()
        {
            using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(subkeyLocation))
            {
                // First run: the key is absent, so the fields get defaults and the key is created.
                if (subKey == null) // Then Data doesn't exist, Init and Save
                {
                    _userName = "";
                    _userPassword = "";
                    _userDefaultAlbum = "Default Fill My Mug Album";
                    _saveUserLoginInfo = false;

                    // The fields stay empty for this run, but the key gets protected placeholder
                    // text, not empty strings. A later start decrypts whatever is stored, so it
                    // reads these placeholders unless storeData has overwritten them.
                    using (RegistryKey writeKey = Registry.CurrentUser.CreateSubKey(subkeyLocation))
                    {
                        writeKey.SetValue("userName", ProtectedData.Protect((new UnicodeEncoding()).GetBytes("DUMMY VALUE"),
                            saltString,
                            DataProtectionScope.CurrentUser));
                        writeKey.SetValue("userPassword", ProtectedData.Protect((new UnicodeEncoding()).GetBytes("DUMMY VALUE TWO"),
                            saltString,
                            DataProtectionScope.CurrentUser));
                        writeKey.SetValue("userDefaultAlbum", _userDefaultAlbum);
                        writeKey.SetValue("saveUserInfo", false);
                        writeKey.Close();
                    }
                }
                else
                {
                    // Cast to byte[] because both writers store these values as protected binary
                    // blobs.
                    byte[] bName = (byte[])subKey.GetValue("userName");
                    byte[] bPassword = (byte[])subKey.GetValue("userPassword");
                    // Decodes as UTF-16 with UnicodeEncoding, matching the encoding used before
                    // Protect; the entropy and scope must also match the write.
                    _userName = (new UnicodeEncoding()).GetString(ProtectedData.Unprotect(bName, saltString, DataProtectionScope.CurrentUser));
                    _userPassword = (new UnicodeEncoding()).GetString(ProtectedData.Unprotect(bPassword, saltString, DataProtectionScope.CurrentUser));
                    _userDefaultAlbum = subKey.GetValue("userDefaultAlbum") == null ? "Default Fill My Mug Album" : (string)subKey.GetValue("userDefaultAlbum");
                    // SetValue with a bool stores its text, "True" or "False", as a string value;
                    // Convert.ToBoolean parses that back, so "False" gives false.
                    _saveUserLoginInfo = subKey.GetValue("saveUserInfo") == null ? false : System.Convert.ToBoolean(subKey.GetValue("saveUserInfo"));
                    subKey.Close();
                }
            }
        }

        /// <summary>
        /// Opens the key writable and expects it to exist already, as retrieveData creates it; a
        /// missing key throws to the caller.
        /// </summary>
        public void storeData()
        {
            try
            {
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(subkeyLocation, true))
                {
                    if (subKey == null)
                        throw new NullReferenceException();

                    // Credentials are written only while saving is on. Otherwise empty ones replace
                    // the blobs stored before, so a later start doesn't load them.
                    subKey.SetValue("userName", ProtectedData.Protect((new UnicodeEncoding()).GetBytes(_saveUserLoginInfo ? _userName : ""),
                        saltString,
                        DataProtectionScope.CurrentUser));
                    subKey.SetValue("userPassword", ProtectedData.Protect((new UnicodeEncoding()).GetBytes(_saveUserLoginInfo ? _userPassword : ""),
                       saltString,
                       DataProtectionScope.CurrentUser));


                    // The album name and flag are written whatever the flag is. For example, with
                    // saving off and userName "abc", the next start loads an empty name, and a
                    // drop on the main window opens the configuration dialog.
                    subKey.SetValue("userDefaultAlbum", _userDefaultAlbum);
                    subKey.SetValue("saveUserInfo", _saveUserLoginInfo);
                    subKey.Close();
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
