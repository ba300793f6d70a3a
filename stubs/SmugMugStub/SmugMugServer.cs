// Stand-in for the SmugMug service, as SmugMugApiWrapper calls it: the REST API 1.2.0 with XML
// replies, the binary upload (PUT) and the download of an image's original. Accounts and their
// categories come from an XML data file; sessions, albums and images are made by the calls and
// kept in memory. It listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

namespace SmugMugStub
{
    public class SmugMugServer
    {
        private const int INVALID_LOGIN = 1;
        private const int INVALID_SESSION = 3;
        private const int SYSTEM_ERROR = 5;
        private const int INVALID_CATEGORY = 8;
        private const int NO_SUBCATEGORIES = 15;

        // EXIF attributes of the getEXIF reply, the tag each is read from, and whether it is a number
        private static readonly string[] _exifNames = { "DateTime", "DateTimeOriginal", "DateTimeDigitized", "Make", "Model", "ExposureTime", "Aperture", "FocalLength", "FocalLengthIn35mmFilm", "ExposureBiasValue", "DigitalZoomRatio", "SubjectDistance", "ColorSpace", "Brightness", "ISO", "Flash", "Metering", "ExposureProgram", "ExposureMode", "WhiteBalance", "Contrast", "Saturation", "Sharpness", "SensingMethod" };
        private static readonly int[] _exifTags = { ExifDirectoryBase.TagDateTime, ExifDirectoryBase.TagDateTimeOriginal, ExifDirectoryBase.TagDateTimeDigitized, ExifDirectoryBase.TagMake, ExifDirectoryBase.TagModel, ExifDirectoryBase.TagExposureTime, ExifDirectoryBase.TagFNumber, ExifDirectoryBase.TagFocalLength, ExifDirectoryBase.Tag35MMFilmEquivFocalLength, ExifDirectoryBase.TagExposureBias, ExifDirectoryBase.TagDigitalZoomRatio, ExifDirectoryBase.TagSubjectDistance, ExifDirectoryBase.TagColorSpace, ExifDirectoryBase.TagBrightnessValue, ExifDirectoryBase.TagIsoEquivalent, ExifDirectoryBase.TagFlash, ExifDirectoryBase.TagMeteringMode, ExifDirectoryBase.TagExposureProgram, ExifDirectoryBase.TagExposureMode, ExifDirectoryBase.TagWhiteBalanceMode, ExifDirectoryBase.TagContrast, ExifDirectoryBase.TagSaturation, ExifDirectoryBase.TagSharpness, ExifDirectoryBase.TagSensingMethod };
        private const int FIRST_NUMBER = 14;

        private class Album
        {
            public int ID;
            public string Key;
            public string Title;
            public string Description;
            public bool Public;
            public XmlElement Account;
            public XmlElement Category;
            public XmlElement SubCategory;
        }

        private class Photo
        {
            public int ID;
            public string Key;
            public Album Album;
            public string FileName;
            public string Caption;
            public string Keywords;
            public bool Hidden;
            public byte[] Data;
            public int Width;
            public int Height;
            public int Serial;
            public DateTime Date;
            public DateTime LastUpdated;
        }

        private HttpListener _listener = new HttpListener();
        private string _baseURL;
        private XmlDocument _accounts = new XmlDocument();
        private Dictionary<string, XmlElement> _sessions = new Dictionary<string, XmlElement>();
        private List<Album> _albums = new List<Album>();
        private List<Photo> _images = new List<Photo>();
        private int _lastID;

        public SmugMugServer(int port, string accountsFile)
        {
            _baseURL = "http://127.0.0.1:" + port + "/";
            _accounts.Load(accountsFile);
            _listener.Prefixes.Add(_baseURL);
        }

        public string BaseURL
        {
            get
            {
                return _baseURL;
            }
        }

        /// <summary>
        /// starts answering on a background thread, one request at a time
        /// </summary>
        public void Start()
        {
            _listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context = _listener.GetContext();
                byte[] reply;
                try
                {
                    reply = Answer(context);
                }
                catch (Exception ex)
                {
                    reply = Encoding.UTF8.GetBytes(Fail(SYSTEM_ERROR, "system error: " + ex.Message).OuterXml);
                }
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        private byte[] Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            if (request.HttpMethod == "PUT")
            {
                return Encoding.UTF8.GetBytes(Upload(request).OuterXml);
            }

            if (request.QueryString["method"] == null)
            {
                // the OriginalURL of an image
                foreach (Photo image in _images)
                {
                    if (request.Url.AbsolutePath.StartsWith("/photos/" + image.ID + "_" + image.Key + "/"))
                        return image.Data;
                }
                context.Response.StatusCode = 404;
                return new byte[0];
            }

            context.Response.ContentType = "text/xml";
            return Encoding.UTF8.GetBytes(Call(request.QueryString["method"], request.QueryString).OuterXml);
        }

        private XmlDocument Call(string method, NameValueCollection q)
        {
            if (method == "smugmug.login.withPassword")
            {
                foreach (XmlElement candidate in _accounts.DocumentElement.SelectNodes("Account"))
                {
                    // Only email and password are compared; the APIKey parameter is ignored here,
                    // unlike SmugMug, whose 1.2.0 login refuses a bad key with error 18.
                    if (candidate.GetAttribute("EmailAddress") == q["EmailAddress"] && candidate.GetAttribute("Password") == q["Password"])
                    {
                        string session = Guid.NewGuid().ToString("N");
                        _sessions.Add(session, candidate);
                        XmlDocument login = Ok();
                        Add(Add(login.DocumentElement, "Login"), "Session", "id", session);
                        return login;
                    }
                }
                return Fail(INVALID_LOGIN, "invalid login");
            }

            // the wrapper can send SessionID twice
            string[] sessionIDs = q.GetValues("SessionID");
            XmlElement account;
            if (sessionIDs == null || !_sessions.TryGetValue(sessionIDs[0], out account))
                return Fail(INVALID_SESSION, "invalid session");

            XmlDocument reply = Ok();
            XmlElement rsp = reply.DocumentElement;
            Album album;
            Photo image;
            XmlElement category;
            switch (method)
            {
                case "smugmug.logout":
                    _sessions.Remove(sessionIDs[0]);
                    return reply;

                case "smugmug.albums.get":
                    XmlElement albums = Add(rsp, "Albums");
                    foreach (Album a in _albums)
                    {
                        if (a.Account != account)
                            continue;
                        XmlElement e = Add(albums, "Album", "id", a.ID.ToString(), "Key", a.Key, "Title", a.Title);
                        if (a.Category != null)
                            Add(e, "Category", "id", a.Category.GetAttribute("id"), "Name", a.Category.GetAttribute("Title"));
                        if (a.SubCategory != null)
                            Add(e, "SubCategory", "id", a.SubCategory.GetAttribute("id"), "Name", a.SubCategory.GetAttribute("Title"));
                    }
                    return reply;

                case "smugmug.albums.create":
                    album = new Album();
                    album.ID = ++_lastID;
                    album.Key = NewKey();
                    album.Title = q["Title"];
                    album.Description = q["Description"];
                    album.Public = q["Public"] != "0";
                    album.Account = account;
                    // a category that is not the account's files the album with no category
                    album.Category = Find(account, "Category", q["CategoryID"]);
                    album.SubCategory = Find(album.Category, "SubCategory", q["SubCategoryID"]);
                    _albums.Add(album);
                    Add(rsp, "Album", "id", album.ID.ToString(), "Key", album.Key);
                    return reply;

                case "smugmug.albums.delete":
                    album = FindAlbum(account, q["AlbumID"], q["AlbumKey"]);
                    if (album == null)
                        return Fail(SYSTEM_ERROR, "invalid album");
                    _albums.Remove(album);
                    _images.RemoveAll(delegate(Photo p) { return p.Album == album; });
                    return reply;

                case "smugmug.categories.get":
                    XmlElement categories = Add(rsp, "Categories");
                    foreach (XmlElement c in account.SelectNodes("Category"))
                        Add(categories, "Category", "id", c.GetAttribute("id"), "Title", c.GetAttribute("Title"));
                    return reply;

                case "smugmug.subcategories.get":
                    category = Find(account, "Category", q["CategoryID"]);
                    if (category == null)
                        return Fail(INVALID_CATEGORY, "invalid category");
                    if (category.SelectNodes("SubCategory").Count == 0)
                        return Fail(NO_SUBCATEGORIES, "no subcategories");
                    XmlElement subCategories = Add(rsp, "SubCategories");
                    foreach (XmlElement s in category.SelectNodes("SubCategory"))
                        Add(subCategories, "SubCategory", "id", s.GetAttribute("id"), "Title", s.GetAttribute("Title"));
                    return reply;

                case "smugmug.images.get":
                    album = FindAlbum(account, q["AlbumID"], q["AlbumKey"]);
                    if (album == null)
                        return Fail(SYSTEM_ERROR, "invalid album");
                    XmlElement images = Add(rsp, "Images");
                    foreach (Photo p in _images)
                    {
                        if (p.Album == album)
                            Add(images, "Image", "id", p.ID.ToString(), "Key", p.Key);
                    }
                    return reply;
            }

            image = FindImage(account, q["ImageID"], q["ImageKey"]);
            if (image == null)
                return Fail(SYSTEM_ERROR, "invalid image");

            switch (method)
            {
                case "smugmug.images.getURLs":
                    // The reply holds only OriginalURL, unlike SmugMug, whose getURLs also lists
                    // URLs for the smaller sizes.
                    Add(rsp, "Image", "id", image.ID.ToString(), "OriginalURL", OriginalURL(image));
                    return reply;

                case "smugmug.images.getInfo":
                    Info(rsp, image);
                    return reply;

                case "smugmug.images.getEXIF":
                    XmlElement exif = Add(rsp, "Image", "ID", image.ID.ToString(), "Key", image.Key);
                    List<ExifDirectoryBase> directories = ImageMetadataReader.ReadMetadata(new MemoryStream(image.Data)).OfType<ExifDirectoryBase>().ToList();
                    for (int i = 0; i < _exifTags.Length; i++)
                    {
                        ExifDirectoryBase directory = directories.Find(delegate(ExifDirectoryBase d) { return d.ContainsTag(_exifTags[i]); });
                        if (directory != null)
                            exif.SetAttribute(_exifNames[i], i < FIRST_NUMBER ? directory.GetDescription(_exifTags[i]) : directory.GetInt32(_exifTags[i]).ToString());
                    }
                    return reply;

                case "smugmug.images.changeSettings":
                    if (q["AlbumID"] != null)
                    {
                        album = FindAlbum(account, q["AlbumID"], null);
                        if (album == null)
                            return Fail(SYSTEM_ERROR, "invalid album");
                        image.Album = album;
                    }
                    if (q["Caption"] != null)
                        image.Caption = q["Caption"];
                    if (q["Keywords"] != null)
                        image.Keywords = q["Keywords"];
                    if (q["Hidden"] != null)
                        image.Hidden = bool.Parse(q["Hidden"]);
                    image.Serial++;
                    image.LastUpdated = DateTime.Now;
                    return reply;

                case "smugmug.images.delete":
                    _images.Remove(image);
                    return reply;
            }
            return Fail(SYSTEM_ERROR, "invalid method");
        }

        private XmlDocument Upload(HttpListenerRequest request)
        {
            XmlElement account;
            if (!_sessions.TryGetValue(request.Headers["X-Smug-SessionID"] ?? "", out account))
                return Fail(INVALID_SESSION, "invalid session");

            Album album = FindAlbum(account, request.Headers["X-Smug-AlbumID"], request.Headers["X-Smug-AlbumKey"]);
            if (album == null)
                return Fail(SYSTEM_ERROR, "invalid album");

            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            byte[] data = body.ToArray();
            if (!string.Equals(MD5Sum(data), request.Headers["Content-MD5"], StringComparison.OrdinalIgnoreCase))
                return Fail(SYSTEM_ERROR, "wrong checksum");

            Photo image;
            if (request.Headers["X-Smug-ImageID"] != null)
            {
                image = FindImage(account, request.Headers["X-Smug-ImageID"], null);
                if (image == null)
                    return Fail(SYSTEM_ERROR, "invalid image");
            }
            else
            {
                image = new Photo();
                image.ID = ++_lastID;
                image.Key = NewKey();
                image.Date = DateTime.Now;
            }

            // not an image file: Image.FromStream throws, and the upload fails
            using (Image bitmap = Image.FromStream(new MemoryStream(data)))
            {
                image.Width = bitmap.Width;
                image.Height = bitmap.Height;
            }
            if (!_images.Contains(image))
                _images.Add(image);

            image.Album = album;
            image.Data = data;
            image.FileName = request.Headers["X-Smug-FileName"] ?? Uri.UnescapeDataString(request.Url.AbsolutePath.Substring(1));
            image.Caption = request.Headers["X-Smug-Caption"];
            image.Keywords = request.Headers["X-Smug-Keywords"];
            image.Serial++;
            image.LastUpdated = DateTime.Now;

            XmlDocument reply = Ok();
            Info(reply.DocumentElement, image);
            return reply;
        }

        private void Info(XmlElement rsp, Photo image)
        {
            int position = 1 + _images.FindAll(delegate(Photo p) { return p.Album == image.Album; }).IndexOf(image);
            XmlElement e = Add(rsp, "Image", "id", image.ID.ToString(), "Key", image.Key, "FileName", image.FileName, "Caption", image.Caption, "Keywords", image.Keywords,
                "Hidden", image.Hidden ? "1" : "0", "Size", image.Data.Length.ToString(), "MD5Sum", MD5Sum(image.Data), "Width", image.Width.ToString(), "Height", image.Height.ToString(),
                "Format", Path.GetExtension(image.FileName).TrimStart('.').ToUpperInvariant(), "Date", image.Date.ToString("yyyy-MM-dd HH:mm:ss"),
                "LastUpdated", image.LastUpdated.ToString("yyyy-MM-dd HH:mm:ss"), "Position", position.ToString(), "Serial", image.Serial.ToString(), "OriginalURL", OriginalURL(image));
            Add(e, "Album", "id", image.Album.ID.ToString(), "Key", image.Album.Key);
        }

        private string OriginalURL(Photo image)
        {
            return _baseURL + "photos/" + image.ID + "_" + image.Key + "/" + Uri.EscapeDataString(image.FileName);
        }

        private Album FindAlbum(XmlElement account, string id, string key)
        {
            foreach (Album album in _albums)
            {
                if (album.Account == account && album.ID.ToString() == id && (key == null || album.Key == key))
                    return album;
            }
            return null;
        }

        private Photo FindImage(XmlElement account, string id, string key)
        {
            foreach (Photo image in _images)
            {
                if (image.Album.Account == account && image.ID.ToString() == id && (key == null || image.Key == key))
                    return image;
            }
            return null;
        }

        private static XmlElement Find(XmlElement parent, string name, string id)
        {
            if (parent != null)
            {
                foreach (XmlElement e in parent.SelectNodes(name))
                {
                    if (e.GetAttribute("id") == id)
                        return e;
                }
            }
            return null;
        }

        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 5);
        }

        private static string MD5Sum(byte[] data)
        {
            return BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        private static XmlDocument Ok()
        {
            XmlDocument reply = new XmlDocument();
            reply.AppendChild(reply.CreateElement("rsp")).Attributes.Append(reply.CreateAttribute("stat")).Value = "ok";
            return reply;
        }

        private static XmlDocument Fail(int code, string message)
        {
            XmlDocument reply = Ok();
            reply.DocumentElement.SetAttribute("stat", "fail");
            Add(reply.DocumentElement, "err", "code", code.ToString(), "msg", message);
            return reply;
        }

        /// <summary>
        /// adds an element with the given name and value pairs as attributes; a null value is left out
        /// </summary>
        private static XmlElement Add(XmlElement parent, string name, params string[] attributes)
        {
            XmlElement e = parent.OwnerDocument.CreateElement(name);
            for (int i = 0; i < attributes.Length; i += 2)
            {
                if (attributes[i + 1] != null)
                    e.SetAttribute(attributes[i], attributes[i + 1]);
            }
            return (XmlElement)parent.AppendChild(e);
        }
    }
}
