using System;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace FillMyMug
{
    public class ConfigurationInformation
    {
        private const string subkeyLocation = @"Software\Veldavo\FillMyMug";

        /// <summary>
        /// Reads the registry at once. If the key is missing it is created here, and storeData
        /// relies on that because it only opens the key and never creates it.
        /// </summary>
        public ConfigurationInformation()
        {
            retrieveData();
        }

        //this is nesessary because the registry store is not encrypted
        static byte[] saltString = { 0x0, 0x0, 0x0, 0x0, 0x0, 0x0 };

        bool _saveUserLoginInfo;
        public bool saveUserLoginInfo
        {
            get { return _saveUserLoginInfo; }
            set { _saveUserLoginInfo = value; }
        }

        string _userName = "";
        public string userName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        string _userPassword = "";
        public string userPassword
        {
            get { return _userPassword; }
            set { _userPassword = value; }
        }

        string _userDefaultAlbum = "Default Fill My Mug Album";
        public string defaultAlbum
        {
            get { return _userDefaultAlbum; }
            set { _userDefaultAlbum = value; }
        }

        /// <summary>
        /// OK has written the settings already with storeData; this writes them once more. A throw
        /// here would end the process.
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

        private void retrieveData()
        {
            using (RegistryKey config = Registry.CurrentUser.OpenSubKey(subkeyLocation))
            {
                if (config == null)
                {
                    //no registry setting exists yet for the configuration, create some stub values, and just use blank strings.
                    _userName = "";
                    _userPassword = "";
                    _userDefaultAlbum = "Default Fill My Mug Album";
                    _saveUserLoginInfo = false;
                    using (RegistryKey rkey = Registry.CurrentUser.CreateSubKey(subkeyLocation))
                    {
                        //encrypt the data for current user only
                        Encoding unicode = new UnicodeEncoding();
                        // Protect returns a byte array, so the value is stored as binary.
                        // retrieveData casts it back to byte[] and would fail on any other kind of
                        // value.
                        rkey.SetValue("userName", ProtectedData.Protect(unicode.GetBytes("DUMMY VALUE"), saltString, DataProtectionScope.CurrentUser));
                        rkey.SetValue("userPassword", ProtectedData.Protect(unicode.GetBytes("DUMMY VALUE TWO"), saltString, DataProtectionScope.CurrentUser));
                        rkey.SetValue("userDefaultAlbum", _userDefaultAlbum); //not secret, no need to encrypt
                        rkey.SetValue("saveUserInfo", false);
                        rkey.Close();
                    }
                }
                else
                {
                    //decrypt the data sucking it out of the registry
                    byte[] encUserName = (byte[])config.GetValue("userName");
                    byte[] encUserPassword = (byte[])config.GetValue("userPassword");

                    byte[] unprotUsername = ProtectedData.Unprotect(encUserName, saltString, DataProtectionScope.CurrentUser);
                    byte[] unprotPassword = ProtectedData.Unprotect(encUserPassword, saltString, DataProtectionScope.CurrentUser);

                    // This must match the encoding used when protecting, which is UTF-16
                    // little-endian, so "ab" is 4 bytes.
                    _userName = new UnicodeEncoding().GetString(unprotUsername);
                    _userPassword = new UnicodeEncoding().GetString(unprotPassword);
                    _userDefaultAlbum = (config.GetValue("userDefaultAlbum") == null ? "Default Fill My Mug Album" : (string)config.GetValue("userDefaultAlbum"));
                    // SetValue stores a bool as the text "True" or "False", hence Convert rather
                    // than a cast.
                    _saveUserLoginInfo = config.GetValue("saveUserInfo") != null && Convert.ToBoolean(config.GetValue("saveUserInfo"));

                    config.Close();
                }
            }
        }
        
        public void storeData()
        {
            try
            {
                using (RegistryKey config = Registry.CurrentUser.OpenSubKey(subkeyLocation, true))
                {
                    if (config == null)
                    {
                        throw new NullReferenceException();
                    }
                    // When saving is off, empty ones replace the encrypted name and password
                    // already in the registry.
                    config.SetValue("userName", ProtectedData.Protect(new UnicodeEncoding().GetBytes(_saveUserLoginInfo ? _userName : ""), saltString, DataProtectionScope.CurrentUser));
                    config.SetValue("userPassword", ProtectedData.Protect(new UnicodeEncoding().GetBytes(_saveUserLoginInfo ? _userPassword : ""), saltString, DataProtectionScope.CurrentUser));
                    config.SetValue("userDefaultAlbum", _userDefaultAlbum);
                    //need a value to determine if we should try loading with the user name or not
                    config.SetValue("saveUserInfo", _saveUserLoginInfo);
                    config.Close();
                }
            }
            catch
            {
                //shouldn't happen
                throw;
            }
        }
    }
}
