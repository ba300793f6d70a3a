using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Globalization;

namespace SmugMugApiWrapper
{

#region PublicClassMembers
    public class SmugMugApi
    {
    #region SmugMugAPI_Constants

        private const string INVALID_KEY = "INVALID_KEY";           // Constant for a bad session
        private const Int32 ALBUM_DOES_NOT_EXIST = -1;              // Constant for a missing album
        private const Int32 CATEGORY_DOES_NOT_EXIST = -1;           // Constant for a missing category
        private const Int32 SUBCATEGORY_DOES_NOT_EXIST = -1;        // Constant for a missing subcategory
        private const Int32 INVALID_LOGIN = 1;                      // Code returned from SmugMug when a login attempt fails
        private const Int32 ERROR_INVALID_USER = 4;                 // Code returned from SmugMug on invalid user logon
        private const Int32 ERROR_SYSTEM_ERROR = 5;                 // Code returned from SmugMug on system error internal to SmugMug
        private const Int32 ERROR_INVALID_CATEGORY = 8;             // Code returned from SmugMug on invalid CategoryID
        private const Int32 ERROR_NO_SUBCATEGORIES = 15;            // Erropr thrown when no subcategories exist for a specific category id
    #endregion

    #region SmugMugAPI_Strings

        // SMUGMUG_URL, when set, stands for all three addresses below (a stand-in server)
        private static readonly string _serviceURL = Environment.GetEnvironmentVariable("SMUGMUG_URL") ?? "http://api.smugmug.com/hack/rest/1.2.0/";             // HTTP address for smugmug api
        private static readonly string _secureServiceURL = Environment.GetEnvironmentVariable("SMUGMUG_URL") ?? "https://api.smugmug.com/hack/rest/1.2.0/";      // HTTPS address for smugmug api
        private static readonly string _uploadService = Environment.GetEnvironmentVariable("SMUGMUG_URL") ?? "https://upload.smugmug.com/";                      // Address for smugmug uploads

        private string _sessionKey = INVALID_KEY;                                                       // The session key returned from smugmug when logged on
        private string _apiKey = "YOUR_API_KEY";                                                        // API key returned from smugmug

        #if DEBUG
        private string _userAgent = "SmugMugAPIWrapper v. 0.8.0.0";                                     // String passed to smugmug upon connection
        #else
        private string _userAgent = "SmugMugAPIWrapper v. 0.8.0.0";                                     // String passed to smugmug upon connection
        #endif
    #endregion

    #region SmugMugAPI_Class_Variables

        private List<SmugMugAlbumInfo> _albums;                                                         // Cache of albums
        private Dictionary<int, string> _categories;                                              // Cache of categories
        private Dictionary<int, string> _subCategories;                                           // Subcategories of the last category looked up
    #endregion

    #region SmugMugAPI_Public_Constructors
        /// <summary>
        ///  constructors for the smugmug API object.  login is optional
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userPassword"></param>
        public SmugMugApi(string userName, string userPassword)
        {
            _sessionKey = GetSessionKey(userName, userPassword);
        }

        public SmugMugApi(string apiKey, string userAgent , string userName, string userPassword)
        {
            _apiKey = apiKey;
            _userAgent = userAgent;
            _sessionKey = GetSessionKey(userName, userPassword);
        }
    #endregion

        #region / Destructor --------------------------------


        ~SmugMugApi()
        {
            Trace.WriteLine("In ~SmugMugAPI");
            //Dont throw from the finalizer, it would end the process, but log a failed logoff
            try
            {
                logout();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception logging off in ~SmugMugAPI. " + ex.ToString());
            }
        }

        #endregion


        // ------ Regions -------
        #region SmugMugAPI_Private_Methods

        #region SmugMugAPI_Initialize_and_Logon/off_Methods

        /// <summary>
        /// logoff of smugmug
        /// </summary>
        private void logout()
        {

            if (this._sessionKey != INVALID_KEY)
            {
                Trace.WriteLine("Logging off");
                string method = "smugmug.logout";
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("SessionID", this._sessionKey);

                string response = SmugMugRequest(true, false, method, parameters);

                XmlDocument x;
                if (IsRESTError(response, out x))
                    throw new SmugMugApiException(x);

                Trace.Write("Successful logoff");
                this._sessionKey = INVALID_KEY;
            }
        }

        /// <summary>
        /// Check to see if the current session is valid
        /// </summary>
        /// <returns>True/False</returns>
        private bool IsValidSession()
        {
            return !string.IsNullOrEmpty(_sessionKey) && _sessionKey != INVALID_KEY;
        }

        /// <summary>
        /// Get SessionKey for current instance
        /// </summary>
        /// <param name="user">SmugMug login account name.</param>
        /// <param name="pass">SmugMug login account password.</param>
        /// <returns>Returns current instance session key</returns>
        private string GetSessionKey(string user, string pass)
        {
            string method = "smugmug.login.withPassword";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string sessionKey = INVALID_KEY;
            XmlDocument xmlResponse = new XmlDocument();

            parameters.Add("EmailAddress", user);
            parameters.Add("Password", pass);

            string response = this.SmugMugRequest(false, true, method, parameters);
            if (!string.IsNullOrEmpty(response))
            {
                if (IsRESTError(response, out xmlResponse))
                {
                    throw new SmugMugApiException(xmlResponse);
                }
                else
                {
                    sessionKey = xmlResponse.SelectSingleNode("/rsp/Login/Session").Attributes.GetNamedItem("id").InnerText;
                    Trace.WriteLine("session established");

                }
            }
            return sessionKey;
        }


        #endregion

        #region SmugMugAPI_Check_Validity_methods
        /// <summary>
        /// check if an album name is valid
        /// </summary>
        /// <param name="albumName"></param>
        /// <returns>True/False</returns>
        private bool IsValidAlbum(string albumName)
        {
            SmugMugAlbumInfo smi = this.GetAlbumInfoByName(albumName);
            return (smi != null && smi.AlbumID > 0);
        }

        /// <summary>
        /// check to see if a category is valid
        /// </summary>
        /// <param name="categoryName"></param>
        /// <returns>True/False</returns>
        private bool IsValidCategory(string categoryName)
        {
            return this.GetCategoryIDByName(categoryName) > CATEGORY_DOES_NOT_EXIST;
        }

        /// <summary>
        /// check if the method is one that has been implemented already
        /// </summary>
        /// <param name="method"></param>
        /// <returns>True/False</returns>
        private static bool IsImplementedMethod(string method)
        {
            bool isOkay = false;
            switch (method)
            {
                case "smugmug.login.withPassword":
                case "smugmug.logout":
                case "smugmug.albums.get":
                case "smugmug.categories.get":
                case "smugmug.images.get":
                case "smugmug.images.getURLs":
                case "smugmug.albums.create":
                case "smugmug.images.getInfo":
                case "smugmug.subcategories.get":
                case "smugmug.images.getEXIF":
                case "smugmug.albums.delete":
                case "smugmug.images.changeSettings":
                case "smugmug.images.delete":
                    isOkay = true;
                    break;
                default:
                    break;
            }

            Trace.WriteLineIf(!isOkay, string.Format("method {0} isn't implemented", method));
            return isOkay;
        }

        /// <summary>
        /// check if the method is a valid smugmug method
        /// </summary>
        /// <param name="method"></param>
        /// <returns>True/False</returns>
        private static bool IsValidMethod(string method)
        {
            bool isOkay = false;

            switch (method)
            {
                case "smugmug.login.withPassword":
                case "smugmug.login.withHash":
                case "smugmug.login.anonymously":
                case "smugmug.logout":
                case "smugmug.users.getTree":
                case "smugmug.users.getTransferStats":
                case "smugmug.albums.get":
                case "smugmug.albums.getInfo":
                case "smugmug.albums.create":
                case "smugmug.albums.changeSettings":
                case "smugmug.albums.reSort":
                case "smugmug.albums.delete":
                case "smugmug.albums.getStats":
                case "smugmug.albumtemplates.get":
                case "smugmug.images.get":
                case "smugmug.images.getURLs":
                case "smugmug.images.getInfo":
                case "smugmug.images.getEXIF":
                case "smugmug.images.changeSettings":
                case "smugmug.images.changePosition":
                case "smugmug.images.upload":
                case "smugmug.images.uploadFromURL":
                case "smugmug.images.delete":
                case "smugmug.images.getStats":
                case "smugmug.categories.get":
                case "smugmug.categories.create":
                case "smugmug.categories.delete":
                case "smugmug.categories.rename":
                case "smugmug.subcategories.get":
                case "smugmug.subcategories.getAll":
                case "smugmug.subcategories.create":
                case "smugmug.subcategories.delete":
                case "smugmug.subcategories.rename":
                    isOkay = true;
                    break;
                default:
                    break;
            }

            Trace.WriteLineIf(!isOkay, method + " is not a valid method");
            return isOkay;
        }
        #endregion

        #region SmugMugAPI_Utility_Methods
        /// <summary>
        /// internal utility method to download a specific image via URL
        /// </summary>
        /// <param name="imageURL"></param>
        /// <param name="downloadLocation"></param>
        private static void DownloadFile(string imageURL, string downloadLocation)
        {
            string filename = imageURL.Substring(imageURL.LastIndexOf("/", System.StringComparison.CurrentCulture) + 1);
            using (WebClient webClient = new WebClient())
            {
                if (!Directory.Exists(downloadLocation))
                {
                    Trace.WriteLine("Creating directory " + downloadLocation);
                    Directory.CreateDirectory(downloadLocation);
                }

                Trace.WriteLine("Downloading " + imageURL);
                webClient.DownloadFile(imageURL, Path.GetFullPath(downloadLocation) + "\\" + filename);
            }

        }
        /// <summary>
        /// get an MD5 checksum of the passed file name
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns> md5 hash of file</returns>
        private static string GetMD5Checksum(string fileName)
        {
            MD5 md5 = MD5.Create();
            StringBuilder sb = new StringBuilder();
            using (FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                foreach (byte b in md5.ComputeHash(fs))
                {
                    sb.Append(b.ToString("x2").ToLower());
                }
            }
            return sb.ToString();

        }

        /// <summary>
        /// get a byte array of the passed image file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns> byte array of image</returns>
        private static byte[] GetImageData(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                FileInfo fi = new FileInfo(fileName);
                if (fi.Length > Int32.MaxValue)
                    throw new InvalidOperationException("File length > int.MaxValue");

                Byte[] image = new Byte[fi.Length];
                fs.Read(image, 0, (int)fi.Length);
                Trace.WriteLine("image is " + fi.Length + " bytes");
                return image;
            }
        }
        #endregion

        #region SmugMugAPI_SmugMug_Helper_Methods
        /// <summary>
        /// get a SmugMugAlbumInfo object
        /// </summary>
        /// <param name="albumName"></param>
        /// <returns>SmugMugAlbumInfo</returns>
        private SmugMugAlbumInfo GetAlbumInfoByName(string albumName)
        {
            if (_albums == null)
                _albums = GetAlbums();

            foreach (SmugMugAlbumInfo album in _albums)
            {
                if (album.AlbumName.ToUpper() == albumName.ToUpper())
                    return album;
            }

            return null;
        }

        /// <summary>
        /// get a CategoryID from its name
        /// </summary>
        /// <param name="categoryName"></param>
        /// <returns>int category ID</returns>
        private int GetCategoryIDByName(string categoryName)
        {
            if (this._categories == null)
            {
                this._categories = this.GetCategories();
            }

            if (this._categories.ContainsValue(categoryName))
            {
                foreach (KeyValuePair<int, string> kvp in this._categories)
                {
                    if (kvp.Value.ToUpperInvariant() == categoryName.ToUpperInvariant())
                        return kvp.Key;
                }
            }

            return CATEGORY_DOES_NOT_EXIST;

        }

        /// <summary>
        /// get a SubCategoryID from its name
        /// </summary>
        /// <param name="category"></param>
        /// <param name="subCategoryName"></param>
        /// <returns>int subcategory ID</returns>
        private int GetSubCategoryIDByName(int category, string subCategoryName)
        {
            this._subCategories = this.GetSubCategories(category);

            if (this._subCategories.ContainsValue(subCategoryName))
            {
                foreach (KeyValuePair<int, string> kvp in this._subCategories)
                {
                    if (kvp.Value.ToUpperInvariant() == subCategoryName.ToUpperInvariant())
                        return kvp.Key;
                }
            }

            return SUBCATEGORY_DOES_NOT_EXIST;

        }

        /// <summary>
        /// internal wrapper to get the XMP xml doc out of an Image
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>string xmpDocument</returns>
        private static string GetXmpXmlDocFromImage(string filename)
        {
            string fileData = string.Empty;
            string rawXmpXmlData = string.Empty;
            string sbegin = "<rdf:RDF";
            string send = "</rdf:RDF>";

            int begin, end;

            //read the image as a string
            using (StreamReader sr = new StreamReader(filename))
            {
                fileData = sr.ReadToEnd();
                sr.Close();
            }

            //get the XMP document stored in the image if it exists
            begin = fileData.IndexOf(sbegin, 0);
            if (begin > -1)
            {
                end = fileData.IndexOf(send, begin);
                if (end > -1)
                    rawXmpXmlData = fileData.Substring(begin, ((end - begin) + send.Length));
            }
            return rawXmpXmlData;
        }

        /// <summary>
        /// pull keywords and description out of an image, internal helper
        /// </summary>
        /// <param name="xmpXmlDoc"></param>
        /// <param name="keywords"></param>
        /// <param name="description"></param>
        private void GetFileMetadata(string xmpXmlDoc, out List<string> keywords, out string description)
        {
            description = "";
            keywords = new List<string>();

            if (string.IsNullOrEmpty(xmpXmlDoc))
                return;

            XmlDocument oXMPDoc = new XmlDocument();
            try
            {
                oXMPDoc.LoadXml(xmpXmlDoc);
            }
            catch (Exception ex)
            {
                throw new ApplicationException("An error occured while loading XML metadata from image. The error was: " + ex.Message);
            }


            try
            {
                //setup namespace for xpath queries
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(oXMPDoc.NameTable);
                nsmgr.AddNamespace("rdf", "http://www.w3.org/1999/02/22-rdf-syntax-ns#");
                nsmgr.AddNamespace("exif", "http://ns.adobe.com/exif/1.0/");
                nsmgr.AddNamespace("x", "adobe:ns:meta/");
                nsmgr.AddNamespace("xap", "http://ns.adobe.com/xap/1.0/");
                nsmgr.AddNamespace("tiff", "http://ns.adobe.com/tiff/1.0/");
                nsmgr.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");


                XmlNode xNode;

                //try an alternative xpath
                xNode = oXMPDoc.SelectSingleNode("/rdf:RDF/rdf:Description/xap:Rating", nsmgr);
                if (xNode == null)
                {
                    xNode = oXMPDoc.SelectSingleNode("/rdf:RDF/rdf:Description", nsmgr);
                    if (xNode != null)
                        xNode = xNode.Attributes["xap:Rating"];
                }

                xNode = oXMPDoc.SelectSingleNode("/rdf:RDF/rdf:Description/dc:subject/rdf:Bag", nsmgr);
                if (xNode != null)
                {
                    foreach (XmlNode kw in xNode)
                    {
                        keywords.Add(kw.InnerText);
                    }
                }
                xNode = oXMPDoc.SelectSingleNode("/rdf:RDF/rdf:Description/dc:description/rdf:Alt", nsmgr);
                if (xNode != null)
                {
                    description = xNode.ChildNodes[0].InnerText;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Error occured while readning meta-data from image. The error was: " + ex.Message);
            }
            finally
            {
                oXMPDoc = null;
            }
        }


        /// <summary>
        /// get a dictionary of subcategories for a cagegory
        /// </summary>
        /// <param name="categoryID"></param>
        /// <returns>Dictionary<int, string> of subcategories</returns>
        private Dictionary<int, string> GetSubCategories(int categoryID)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            Dictionary<int, string> sc = new Dictionary<int, string>();

            XmlDocument x = new XmlDocument();

            //check for a session validity
            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session.  You must logon first");


            //build out the parameters
            parameters.Add("SessionID", this._sessionKey);
            parameters.Add("CategoryID", categoryID.ToString());
            string response = SmugMugRequest(true, false, "smugmug.subcategories.get", parameters);
            SmugMugApiException smee;
            if (IsRESTError(response, out x))
            {
                smee = new SmugMugApiException(x);
                if (smee.ErrorCode != ERROR_NO_SUBCATEGORIES)
                    throw smee;
            }

            XmlNodeList subCatNodeList = x.GetElementsByTagName("SubCategory");
            for (int i = 0; i <= subCatNodeList.Count - 1; i++)
            {
                Int32 id = Convert.ToInt32(subCatNodeList[i].Attributes.GetNamedItem("id").InnerText, CultureInfo.CurrentCulture);
                string title = subCatNodeList[i].Attributes.GetNamedItem("Title").InnerText;
                sc.Add(id, title);
            }

            return sc;

        }

        /// <summary>
        /// method to upload a binary image to smugmug
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="arguments"></param>
        /// <returns> string response</returns>
        private string SmugMugBinaryUpload(string fileName, PostPicturesToSmugMugArguments arguments)
        {

            if (!File.Exists(fileName))
                throw new FileNotFoundException();

            if (string.IsNullOrEmpty(arguments.AlbumName))
                throw new ArgumentException("Must supply AlbumName");

            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session.  You must logon first.");


            FileInfo fInfo = new FileInfo(fileName);

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(_uploadService + fInfo.Name);
            httpWebRequest.ContentLength = fInfo.Length;
            httpWebRequest.ContentType = "image/jpeg";
            httpWebRequest.Headers.Add("Content-MD5", GetMD5Checksum(fileName));
            httpWebRequest.Headers.Add("X-Smug-SessionID", this._sessionKey);
            httpWebRequest.Headers.Add("X-Smug-Version", arguments.Version);
            httpWebRequest.Headers.Add("X-Smug-ResponseType", arguments.ResponseType);
            SmugMugAlbumInfo sa = GetAlbumInfoByName(arguments.AlbumName);

            CreateAlbumArguments albumArguments;
            if (sa == null || sa.AlbumID == ALBUM_DOES_NOT_EXIST)
            {
                albumArguments = new CreateAlbumArguments();
                albumArguments.Name = arguments.AlbumName;
                sa = CreateAlbum(albumArguments);
            }
            string captionFromFile = "";
            // each file's own XMP, when the arguments name no caption or keywords
            string caption = arguments.Caption;
            string keywords = arguments.Keywords;
            List<string> keywordsFromFile = new List<string>();
            GetFileMetadata(GetXmpXmlDocFromImage(fileName), out keywordsFromFile, out captionFromFile);

            if (string.IsNullOrEmpty(keywords))
            {
                foreach (string key in keywordsFromFile)
                {
                    if (!key.ToUpper().Contains("LOYTTY"))
                        keywords = keywords + key + ";";
                }

            }

            if (string.IsNullOrEmpty(caption))
            {
                caption = captionFromFile;
            }

            httpWebRequest.Headers.Add("X-Smug-AlbumID", Convert.ToString(sa.AlbumID, CultureInfo.CurrentCulture));
            httpWebRequest.Headers.Add("X-Smug-AlbumKey", sa.AlbumKey);

            //optional parameters
            if (!string.IsNullOrEmpty(arguments.FileName))
                httpWebRequest.Headers.Add("X-Smug-FileName", arguments.FileName);

            if (!string.IsNullOrEmpty(caption))
                httpWebRequest.Headers.Add("X-Smug-Caption", caption);

            if (!string.IsNullOrEmpty(keywords))
                httpWebRequest.Headers.Add("X-Smug-Keywords", keywords);

            if (!string.IsNullOrEmpty(arguments.ImageId))
                httpWebRequest.Headers.Add("X-Smug-ImageID", arguments.ImageId);

            if (!string.IsNullOrEmpty(arguments.Latitude))
                httpWebRequest.Headers.Add("X-Smug-Latitude", arguments.Latitude);

            if (!string.IsNullOrEmpty(arguments.Longitude))
                httpWebRequest.Headers.Add("X-Smug-Longitude", arguments.Longitude);

            if (!string.IsNullOrEmpty(arguments.Altitude))
                httpWebRequest.Headers.Add("X-Smug-Altitude", arguments.Altitude);

            httpWebRequest.Method = "PUT";
            httpWebRequest.UserAgent = _userAgent;
            httpWebRequest.Timeout = 300000;

            Trace.WriteLine("uploading " + fileName);

            byte[] image;
            using (Stream tr = httpWebRequest.GetRequestStream())
            {
                try
                {
                    image = GetImageData(fileName);
                    tr.Write(image, 0, image.Length);
                    tr.Close();
                }
                finally
                {
                    if (tr != null)
                        tr.Dispose();
                }

                return GetResponse(httpWebRequest);
            }
        }

        /// <summary>
        /// main REST web request method that will be called by most methods
        /// </summary>
        /// <param name="withSession"></param>
        /// <param name="useSSL"></param>
        /// <param name="method"></param>
        /// <param name="parameters"></param>
        /// <returns>string response</returns>
        private string SmugMugRequest(bool withSession, bool useSSL, string method, Dictionary<string, string> parameters)
        {

            string service = _serviceURL;
            string rp = "?APIKey=" + this._apiKey + "&method=" + method;

            //make sure it's a valid method and that it's implemented
            if (!IsValidMethod(method))
                throw new System.ArgumentException(method + " is not a valid method");

            if (!IsImplementedMethod(method))
                throw new System.NotImplementedException(method + " is not implemented in this version of SmugMugAPI");

            //check that we have a valid session if this is an authenticated request
            if (withSession)
            {
                if (!IsValidSession())
                    throw new System.InvalidOperationException("Invalid Session. Either call with withSession set to false or get a valid session.");
                else
                    rp = rp + "&SessionID=" + this._sessionKey;
            }


            //if we want to use SSL, or the request carries a session, change the service
            if (useSSL || withSession)
                service = _secureServiceURL;


            //add all the parameters to the request string
            foreach (KeyValuePair<string, string> np in parameters)
            {
                rp = rp + "&" + np.Key + "=" + (np.Value == null ? null : Uri.EscapeDataString(np.Value));
            }

            Trace.WriteLine("processing request " + method);
            HttpWebRequest httpWebrequest = (HttpWebRequest)WebRequest.Create(service + rp);
            httpWebrequest.Timeout = 300000;
            httpWebrequest.UserAgent = _userAgent;

            return GetResponse(httpWebrequest);
        }

        /// <summary>
        /// gets the actual response from a web request to the smugmug API and returns the string if valid
        /// </summary>
        /// <param name="smugMugRequest">An httpwebrequest formed from a valid smugmug method and parameters</param>
        /// <returns>string response of web request</returns>
        private static string GetResponse(HttpWebRequest smugMugRequest)
        {

            byte[] b = new byte[8192];
            char[] c = new char[8192];
            Decoder utf8 = Encoding.UTF8.GetDecoder();      // keeps a character split between two reads
            StringBuilder sb = new StringBuilder();

            try
            {
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)smugMugRequest.GetResponse())
                {
                    using (Stream resStream = httpWebResponse.GetResponseStream())
                    {
                        int count = 0;

                        do
                        {
                            count = resStream.Read(b, 0, b.Length);
                            if (count != 0)
                            {
                                sb.Append(c, 0, utf8.GetChars(b, 0, count, c, 0));
                            }
                        }
                        while (count > 0);
                        resStream.Close();
                    }
                    httpWebResponse.Close();
                }
            }
            catch
            {
                throw;
            }
            return sb.ToString();
        }

        /// <summary> 
        /// check to see if the received xml from the HTTP request is an error message 
        /// </summary> 
        /// <param name="input"></param> 
        /// <param name="x"></param> 
        /// <returns>bool</returns> 
        private static bool IsRESTError(string input, out XmlDocument x)
        {
            x = new XmlDocument();
            x.LoadXml(input);

            return (x.DocumentElement.Attributes.GetNamedItem("stat").InnerText.ToLower(CultureInfo.CurrentCulture) != "ok");
        }

        #endregion

        #endregion

        #region SmugMugAPI_Public_Methods

        #region SmugMugAPI_Delete_Methods

        /// <summary>
        /// delete an image from smugmug based on the ImageID and ImageKey
        /// </summary>
        /// <param name="dia"></param>
        /// <returns>bool true=deleted</returns>
        public bool DeleteSmugMugImage(DeleteImageArguments dia)
        {
            bool result = false;
            XmlDocument x = new XmlDocument();

            if (!IsValidSession())
                throw new System.InvalidOperationException("you must logon first");


            //build out the optional parameters
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("ImageID", dia.ImageId.ToString(CultureInfo.CurrentCulture));
            parameters.Add("ImageKey", dia.ImageKey);

            string response = SmugMugRequest(true, true, "smugmug.images.delete", parameters);
            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);

            result = true;

            return result;

        }

        /// <summary>
        /// method to delete a smugmug album based on album name.  will delete all dupes if found
        /// </summary>
        /// <param name="albumName"></param>
        /// <returns>true/false</returns>
        public bool DeleteSmugMugAlbum(string albumName)
        {
            XmlDocument x = new XmlDocument();
            if (!IsValidSession())
                throw new System.InvalidOperationException("you must logon first");

            bool hasInfo = true;
            while (hasInfo)
            {
                SmugMugAlbumInfo sa = GetAlbumInfoByName(albumName);
                if (sa == null || sa.AlbumID <= 0)
                {
                    hasInfo = false;
                }
                else
                {

                    //build out the optional parameters
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("SessionID", this._sessionKey);
                    parameters.Add("AlbumID", Convert.ToString(sa.AlbumID));
                    parameters.Add("AlbumKey", sa.AlbumKey);

                    string response = SmugMugRequest(true, true, "smugmug.albums.delete", parameters);
                    if (IsRESTError(response, out x))
                        throw new SmugMugApiException(x);

                    this._albums = null;
                }
            }
            return true;
        }
        #endregion

        #region SmugMugAPI_EXIF_Methods

        /// <summary>
        /// get EXIF data from a smugmug image
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns>SmugMugImageEXIFData</returns>
        public SmugMugImageEXIFData GetEXIFData(GetEXIFArguments arguments)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            XmlDocument x = new XmlDocument();

            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session.  You must logon first");


            parameters.Add("SessionID", this._sessionKey);
            parameters.Add("ImageID", arguments.ImageID.ToString());
            parameters.Add("ImageKey", arguments.ImageKey.ToString());
            //optional

            if (!string.IsNullOrEmpty(arguments.Password))
                parameters.Add("Password", arguments.Password);

            string response = SmugMugRequest(true, true, "smugmug.images.getEXIF", parameters);
            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);


            return new SmugMugImageEXIFData(x);
        }
        #endregion

        #region SmugMugAPI_Get_Methods
        /// <summary>
        /// get all the SmugMugAlbumInfo objects for the current session owner
        /// </summary>
        /// <returns>List<SmugMugAlbumInfo></returns>
        public List<SmugMugAlbumInfo> GetAlbums()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            List<SmugMugAlbumInfo> albumInfoList = new List<SmugMugAlbumInfo>();

            XmlDocument xmlResponse = new XmlDocument();

            //check for a session validity
            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session.  You must log on first");


            //build out the parameters
            parameters.Add("SessionID", this._sessionKey);
            string response = SmugMugRequest(true, false, "smugmug.albums.get", parameters);
            if (IsRESTError(response, out xmlResponse))
                throw new SmugMugApiException(xmlResponse);

            XmlNodeList xl = xmlResponse.GetElementsByTagName("Album");
            for (int i = 0; i <= xl.Count - 1; i++)
            {
                Int32 id = Convert.ToInt32(xl[i].Attributes.GetNamedItem("id").InnerText, CultureInfo.CurrentCulture);
                string key = xl[i].Attributes.GetNamedItem("Key").InnerText;
                string title = xl[i].Attributes.GetNamedItem("Title").InnerText;
                SmugMugCategoryInfo sci = null;
                SmugMugSubCategoryInfo ssci = null;

                string catid = string.Empty;
                string catName = string.Empty;
                string subCatid = string.Empty;
                string subCatName = string.Empty;

                if (xl[i].HasChildNodes)
                {
                    if (xl[i].SelectSingleNode("Category") != null)
                    {
                        catid = xl[i].SelectSingleNode("Category").Attributes.GetNamedItem("id").InnerText;
                        catName = xl[i].SelectSingleNode("Category").Attributes.GetNamedItem("Name").InnerText;
                    }
                    if (xl[i].SelectSingleNode("SubCategory") != null)
                    {
                        subCatid = xl[i].SelectSingleNode("SubCategory").Attributes.GetNamedItem("id").InnerText;
                        subCatName = xl[i].SelectSingleNode("SubCategory").Attributes.GetNamedItem("Name").InnerText;

                    }
                    if (catid != string.Empty && catName != string.Empty)
                        sci = new SmugMugCategoryInfo(Convert.ToInt32(catid), catName);

                    if (subCatid != string.Empty && subCatName != string.Empty)
                        ssci = new SmugMugSubCategoryInfo(Convert.ToInt32(subCatid), subCatName);
                }
                albumInfoList.Add(new SmugMugAlbumInfo(id, key, title, sci, ssci));
            }
            return albumInfoList;

        }

        /// <summary>
        /// get a dictionary of categories for an owner
        /// </summary>
        /// <returns>Dictionary<int, string> of categories</returns>
        public Dictionary<int, string> GetCategories()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            Dictionary<int, string> cat = new Dictionary<int, string>();

            XmlDocument x = new XmlDocument();

            //check for a session validity
            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session.  You must logon first");


            //build out the parameters
            parameters.Add("SessionID", this._sessionKey);
            string response = SmugMugRequest(true, false, "smugmug.categories.get", parameters);
            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);

            XmlNodeList xl = x.GetElementsByTagName("Category");
            for (int i = 0; i <= xl.Count - 1; i++)
            {
                Int32 id = Convert.ToInt32(xl[i].Attributes.GetNamedItem("id").InnerText, CultureInfo.CurrentCulture);
                string title = xl[i].Attributes.GetNamedItem("Title").InnerText;
                cat.Add(id, title);
            }
            return cat;

        }

        /// <summary>
        /// get a dictionary of subcategories for a cagegory
        /// </summary>
        /// <param name="category"></param>
        /// <returns>Dictionary<int, string> of subcategories</returns>
        public Dictionary<int, string> GetSubCategories(string category)
        {
            //Dictionary of parameters to send to REST
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            //Dictionary of subcategories to be returned to the caller
            Dictionary<int, string> sc = new Dictionary<int, string>();

            //check for a session validity
            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session.  You must logon first");

            XmlDocument x = new XmlDocument();

            int categoryID = GetCategoryIDByName(category);

            //build out the parameters
            parameters.Add("SessionID", this._sessionKey);
            parameters.Add("CategoryID", categoryID.ToString());

            string response = SmugMugRequest(true, false, "smugmug.subcategories.get", parameters);
            SmugMugApiException smee;
            if (IsRESTError(response, out x))
            {
                smee = new SmugMugApiException(x);
                if (smee.ErrorCode != ERROR_NO_SUBCATEGORIES)
                    throw smee;
            }

            XmlNodeList subCatNodeList = x.GetElementsByTagName("SubCategory");
            for (int i = 0; i <= subCatNodeList.Count - 1; i++)
            {
                Int32 id = Convert.ToInt32(subCatNodeList[i].Attributes.GetNamedItem("id").InnerText, CultureInfo.CurrentCulture);
                string title = subCatNodeList[i].Attributes.GetNamedItem("Title").InnerText;
                sc.Add(id, title);
            }

            return sc;

        }

        #endregion

        #region SmugMugAPI_Create_Methods
        /// <summary>
        /// create a smugmug album
        /// </summary>
        /// <param name="albumArguments"></param>
        /// <returns>SmugMugAlbumInfo</returns>
        public SmugMugAlbumInfo CreateAlbum(CreateAlbumArguments albumArguments)
        {
            SmugMugAlbumInfo a;
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            if (!this.IsValidSession())
                throw new InvalidOperationException("Invalid session key.  You must login first");

            parameters.Add("Title", albumArguments.Name);

            int categoryID = this.GetCategoryIDByName(albumArguments.Category);
            parameters.Add("CategoryID", Convert.ToString(categoryID));
            if (!string.IsNullOrEmpty(albumArguments.SubCategory))
                parameters.Add("SubCategoryID", Convert.ToString(GetSubCategoryIDByName(categoryID, albumArguments.SubCategory)));

            if (!string.IsNullOrEmpty(albumArguments.Description))
                parameters.Add("Description", albumArguments.Description);

            //set the album to private of specified.
            //returned album info tells us that we have to chack public/private and set it after
            //issue is that we need to specificall pass 0 for public/private access
            if (!albumArguments.Public)
                parameters.Add("Public", "0");


            string response = SmugMugRequest(true, false, "smugmug.albums.create", parameters);
            XmlDocument x;
            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);

            int id = Convert.ToInt32(x.SelectSingleNode("/rsp/Album").Attributes.GetNamedItem("id").InnerText);
            string key = x.SelectSingleNode("/rsp/Album").Attributes.GetNamedItem("Key").InnerText;


            a = new SmugMugAlbumInfo(id, key, albumArguments.Name);

            Trace.WriteLine("new album id = " + id);

            //Invalidate our albums cache so that the
            //albums property will get refreshed next time it is called
            this._albums = null;
            return a;
        }
        #endregion

        #region SmugMugAPI_Post_Methods

        /// <summary>
        /// Post pictures to smugmug with returning information form the whole batch of images posted
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="arguments"></param>
        /// <returns>SmugMugImagesInfo</returns>
        public SmugMugImagesInfo PostPicturesToSmugMugWithReturnInfo(List<string> fileList, PostPicturesToSmugMugArguments arguments)
        {
            int itemCount = 0;

            //Session must be valid at this point
            if (!IsValidSession())
                throw new System.InvalidOperationException("You must login before posting pictures");

            SmugMugImageInfo[] smIm = new SmugMugImageInfo[fileList.Count];
            int count = 0;
            foreach (string s in fileList)
            {
                Trace.WriteLine("posting " + s);

                //For each File to be posted, it must exist
                if (!File.Exists(s))
                    throw new FileNotFoundException("cant find " + s + " in PostPicturesToSmugMugWithReturnInfo");

                Trace.WriteLine("Item " + itemCount.ToString() + " of " + fileList.Count);

                //Post image and throw any exceptions back to caller
                string response = SmugMugBinaryUpload(s, arguments);
                XmlDocument x;
                if (IsRESTError(response, out x))
                    throw new SmugMugApiException(x);


                //On success, add the returned SmugMugImageInfo to the array
                SmugMugImageInfo smIs = new SmugMugImageInfo(x);
                smIm[count++] = smIs;

                //If upload was successful and we want to delete the file after being posted, do so
                if (arguments.DeleteAfterUpload)
                {
                    //Dont throw, but log an error if the delete fails
                    try
                    {
                        Trace.WriteLine("Deleting " + s);
                        File.Delete(s);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Exception deleting file in PostPicturesToSmugMugWithReturnInfo. " + ex.ToString());
                    }
                }

                itemCount++;
            }
            return new SmugMugImagesInfo(smIm);
        }

        /// <summary>
        /// post pictures to smugmug, no return information
        /// </summary>
        /// <param name="fileList"></param>
        /// <param name="arguments"></param>

        public void PostPicturesToSmugMug(List<string> fileList, PostPicturesToSmugMugArguments arguments)
        {
            int itemCount = 0;

            //Session must be valid at this point
            if (!IsValidSession())
                throw new System.InvalidOperationException("You must login before posting pictures");

            foreach (string s in fileList)
            {

                Trace.WriteLine("posting " + s);
                //For each File to be posted, it must exist
                if (!File.Exists(s))
                    throw new FileNotFoundException("cant find " + s + " in postPicturesToSmugMug");

                Trace.WriteLine("Item " + itemCount.ToString() + " of " + fileList.Count);

                //Post image and throw any exceptions back to caller
                string response = SmugMugBinaryUpload(s, arguments);
                XmlDocument x;
                if (IsRESTError(response, out x))
                    throw new SmugMugApiException(x);


                //If upload was successful and we want to delete the file after being posted, do so
                if (arguments.DeleteAfterUpload)
                {
                    //Dont throw, but log an error if the delete fails
                    try
                    {
                        Trace.WriteLine("Deleting " + s);
                        File.Delete(s);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Exception deleting file in PostPicturesToSmugMug. " + ex.ToString());
                    }
                }

                itemCount++;
            }
        }

        #endregion

        #region SmugMugAPI_Image_Methods

        /// <summary>
        /// download images from smugmug for a specific album
        /// </summary>
        /// <param name="arguments"></param>
        public void DownloadImages(DownloadImagesArguments arguments)
        {
            XmlDocument x = new XmlDocument();
            string albumName = arguments.AlbumName;
            string downloadLocation = arguments.DownloadLocation;

            //check for a valid album name
            if (string.IsNullOrEmpty(albumName))
                throw new ArgumentNullException("AlbumName cannot be null");

            //check for a valid download location
            if (string.IsNullOrEmpty(downloadLocation))
                throw new ArgumentNullException("DownloadLocation cannot be null");


            //get the specific album info from smugmug 
            SmugMugAlbumInfo smAlbum = this.GetAlbumInfoByName(albumName);

            //make sure we have a valid session for the request
            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session. You must logon first.");

            if (smAlbum == null || smAlbum.AlbumID < 0)
                throw new ArgumentException(string.Format("{0} is not a valid Album.", albumName));

            //build out parameters for the request
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("AlbumID", Convert.ToString(smAlbum.AlbumID));
            parameters.Add("AlbumKey", smAlbum.AlbumKey);


            //make the request
            string response = SmugMugRequest(true, false, "smugmug.images.get", parameters);
            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);


            //get an images collection from the return XML
            XmlNodeList xlImages = x.GetElementsByTagName("Image");

            //loop through the images to get the image URL and download it
            for (int i = 0; i <= xlImages.Count - 1; i++)
            {
                Int32 id = Convert.ToInt32(xlImages[i].Attributes.GetNamedItem("id").InnerText, CultureInfo.CurrentCulture);

                //create a parameter dictionary to call the images.getURLs method
                Dictionary<string, string> imageParameters = new Dictionary<string, string>();
                imageParameters.Add("ImageID", id.ToString(CultureInfo.CurrentCulture));

                //make the call
                string urlResponse = SmugMugRequest(true, false, "smugmug.images.getURLs", imageParameters);
                XmlDocument y = new XmlDocument();
                if (IsRESTError(urlResponse, out y))
                    throw new SmugMugApiException(y);


                //get the mediaURL to get the path to the image, use that to download
                //  the file later on
                string originalURL = y.SelectSingleNode("/rsp/Image").Attributes.GetNamedItem("OriginalURL").InnerText;
                DownloadFile(originalURL, downloadLocation);
            }
        }

        /// <summary>
        /// get a list of images that contain full metadata for a specific album
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns>SmugMugImages</returns>
        public SmugMugImages GetImages(GetImagesArguments arguments)
        {
            XmlDocument x = new XmlDocument();
            string albumName = arguments.AlbumName;

            //check for a valid album name
            if (string.IsNullOrEmpty(albumName))
                throw new ArgumentNullException("AlbumName cannot be null");

            //get the specific album info from smugmug 
            SmugMugAlbumInfo smAlbum = this.GetAlbumInfoByName(albumName);

            //make sure we have a valid session for the request
            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session.  You must logon first");


            if (smAlbum == null || smAlbum.AlbumID < 0)
                throw new ArgumentException(string.Format("{0} is not a valid Album.", albumName));


            //build out parameters for the request
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("AlbumID", Convert.ToString(smAlbum.AlbumID));
            parameters.Add("AlbumKey", smAlbum.AlbumKey);


            //make the request
            string response = SmugMugRequest(true, false, "smugmug.images.get", parameters);
            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);


            //get an images collection from the return XML
            XmlNodeList xlImages = x.GetElementsByTagName("Image");

            //loop through the images to get their respective albumIDs so we can make
            //  another call to get the image info for each image
            List<SmugMugImage> smugMugImages = new List<SmugMugImage>();
            for (int i = 0; i <= xlImages.Count - 1; i++)
            {
                Int32 id = Convert.ToInt32(xlImages[i].Attributes.GetNamedItem("id").InnerText, CultureInfo.CurrentCulture);
                string imageKey = xlImages[i].Attributes.GetNamedItem("Key").InnerText;

                //create a parameter dictionary to call the images.getInfo method
                //  we'll use this to get the image metadata that we need
                Dictionary<string, string> imageInfoParameters = new Dictionary<string, string>();
                imageInfoParameters.Add("ImageID", id.ToString(CultureInfo.CurrentCulture));
                imageInfoParameters.Add("ImageKey", imageKey);
                imageInfoParameters.Add("SessionID", this._sessionKey);

                //make the call to get the image info
                string imageInfoResponse = SmugMugRequest(true, false, "smugmug.images.getInfo", imageInfoParameters);

                //process the response from the smugmug call
                XmlDocument y = new XmlDocument();
                if (IsRESTError(imageInfoResponse, out y))
                    throw new SmugMugApiException(y);

                SmugMugImageInfo s = new SmugMugImageInfo(y);
                GetEXIFArguments eArgs = new GetEXIFArguments(id, imageKey);
                SmugMugImageEXIFData sImageExif = GetEXIFData(eArgs);
                s.EXIFData = sImageExif;


                smugMugImages.Add(new SmugMugImage(s, true));

            }
            if (smugMugImages.Count <= 0)
                return null;
            return new SmugMugImages(smugMugImages);
        }

        /// <summary>
        /// get information for a single image on smugmug
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns>SmugMugImageInfo</returns>
        public SmugMugImageInfo GetImageInfo(GetImageInfoArguments arguments)
        {

            int imageID = arguments.ImageID;
            string imageKey = arguments.ImageKey;

            //check for a session validity
            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session.  Must logon first");


            //build out the optional parameters
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("ImageID", imageID.ToString(CultureInfo.CurrentCulture));
            parameters.Add("ImageKey", imageKey);

            parameters.Add("SessionID", this._sessionKey);
            string response = SmugMugRequest(true, false, "smugmug.images.getInfo", parameters);
            XmlDocument x = new XmlDocument();
            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);

            SmugMugImageInfo s = new SmugMugImageInfo(x);
            GetEXIFArguments eArgs = new GetEXIFArguments(imageID, imageKey);
            SmugMugImageEXIFData sImageExif = GetEXIFData(eArgs);
            s.EXIFData = sImageExif;
            return s;
        }


        /// <summary>
        /// Get multiple image information for a album, this should be done on account
        /// info collection to preserve memory.  this is depricated at this point
        /// as we no longer use these types of bulk calls to pull in image information
        /// </summary>
        /// <returns>SmugMugImagesInfo</returns>
        public SmugMugImagesInfo GetImagesInfo(GetImagesInfoArguments arguments)
        {
            XmlDocument x = new XmlDocument();

            string albumName = arguments.AlbumName;

            //check for a valid album name
            if (string.IsNullOrEmpty(albumName))
                throw new ArgumentNullException("AlbumName cannot be null");

            //get the specific album info from smugmug 
            SmugMugAlbumInfo smAlbum = this.GetAlbumInfoByName(albumName);

            //make sure we have a valid session for the request
            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid Session. You must logon first.");


            if (smAlbum == null || smAlbum.AlbumID < 0)
            {
                Console.WriteLine("{0} is not a valid Album.", albumName);
                return null;
            }

            //build out parameters for the request
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("AlbumID", Convert.ToString(smAlbum.AlbumID));
            parameters.Add("AlbumKey", smAlbum.AlbumKey);

            //make the request
            string response = SmugMugRequest(true, false, "smugmug.images.get", parameters);
            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);

            //get an images collection from the return XML
            XmlNodeList xlImages = x.GetElementsByTagName("Image");

            //loop through the images to get their respective albumIDs so we can make
            //  another call to get the image info for each image
            List<SmugMugImageInfo> imageInfoList = new List<SmugMugImageInfo>();
            for (int i = 0; i <= xlImages.Count - 1; i++)
            {
                Int32 id = Convert.ToInt32(xlImages[i].Attributes.GetNamedItem("id").InnerText, CultureInfo.CurrentCulture);
                string imageKey = xlImages[i].Attributes.GetNamedItem("Key").InnerText;

                //create a parameter dictionary to call the images.getInfo method
                //  we'll use this to get the image metadata that we need
                Dictionary<string, string> imageInfoParameters = new Dictionary<string, string>();
                imageInfoParameters.Add("ImageID", id.ToString(CultureInfo.CurrentCulture));
                imageInfoParameters.Add("ImageKey", imageKey);
                imageInfoParameters.Add("SessionID", this._sessionKey);

                //make the call to get the image info
                string imageInfoResponse = SmugMugRequest(true, false, "smugmug.images.getInfo", imageInfoParameters);

                //process the response from the smugmug call
                XmlDocument y = new XmlDocument();
                if (IsRESTError(imageInfoResponse, out y))
                    throw new SmugMugApiException(y);

                SmugMugImageInfo smIi = new SmugMugImageInfo(y);
                SmugMugImageEXIFData smEXIF = this.GetEXIFData(new GetEXIFArguments(smIi.ImageID, smIi.ImageKey));
                smIi.EXIFData = smEXIF;
                imageInfoList.Add(smIi);
            }

            return new SmugMugImagesInfo(imageInfoList);
        }


        /// <summary>
        /// change information for a specific image on smugmug
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns>SmugMugImageInfo</returns>
        public SmugMugImageInfo SetImageInfo(SetImageInfoArguments arguments)
        {
            XmlDocument x = new XmlDocument();
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            if (!IsValidSession())
                throw new System.InvalidOperationException("Invalid session.  you must logon to use this method");


            parameters.Add("SessionID", this._sessionKey);
            parameters.Add("ImageID", arguments.ImageID.ToString());
            parameters.Add("ImageKey", arguments.ImageKey);

            if (arguments.AlbumName != string.Empty)
            {
                SmugMugAlbumInfo smAlbum = this.GetAlbumInfoByName(arguments.AlbumName);
                if (smAlbum == null)
                    throw new ArgumentException(string.Format("{0} is not a valid Album.", arguments.AlbumName));
                parameters.Add("AlbumID", smAlbum.AlbumID.ToString());
            }

            if (arguments.Caption != string.Empty)
                parameters.Add("Caption", arguments.Caption);

            if (arguments.Keywords != string.Empty)
                parameters.Add("Keywords", arguments.Keywords);

            parameters.Add("Hidden", arguments.Hidden.ToString());

            string response = SmugMugRequest(true, true, "smugmug.images.changeSettings", parameters);

            if (IsRESTError(response, out x))
                throw new SmugMugApiException(x);

            GetImageInfoArguments imageArgs = new GetImageInfoArguments(arguments.ImageID, arguments.ImageKey);
            return this.GetImageInfo(imageArgs);

        }
        #endregion

        #region SmugMugAPI_Utility_Methods

        /// <summary>
        /// get and URL of the SmugMug albums photos gallery
        /// </summary>
        /// <param name="albumName">Name of the album</param>
        /// <param name="urlBase">Base part fo the URL, typically this is the owners http://xxxx.smugmug.com/ address</param>
        /// <returns>Album URL</returns>
        public string GetAlbumURL(string albumName, string urlBase)
        {
            //SmugMug format is ALBUM_ID + _ + ALBUM_KEY
            if (!urlBase.EndsWith("/"))
                urlBase = urlBase + "/";

            string url = urlBase;

            SmugMugAlbumInfo sa = GetAlbumInfoByName(albumName);
            if (sa != null)
                url = url + sa.AlbumID + "_" + sa.AlbumKey;


            return url;
        }
        #endregion

        #endregion
    }
    #endregion
}
