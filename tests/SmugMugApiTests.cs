using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using SmugMugApiWrapper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// One test a job of the library, through the stand-in server, then the rules and error paths.
    /// </summary>
    public class SmugMugApiTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, so each test logs in and holds a session of its own.
        /// </summary>
        private SmugMugApi _api = StandIn.Login();

        public void Dispose()
        {
            // the objects log out as they are finalized, while the server still answers
            _api = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        private SmugMugAlbumInfo Album(string name)
        {
            // Find gives the first album of that name, or null; fresh names keep this unambiguous.
            return _api.GetAlbums().Find(delegate(SmugMugAlbumInfo a) { return a.AlbumName == name; });
        }

        private SmugMugImagesInfo Upload(string album, params string[] images)
        {
            List<string> files = new List<string>();
            foreach (string image in images)
                files.Add(StandIn.CopyOf(image));
            PostPicturesToSmugMugArguments args = new PostPicturesToSmugMugArguments();
            args.AlbumName = album;
            return _api.PostPicturesToSmugMugWithReturnInfo(files, args);
        }

        [Fact]
        public void LogsInAndRefusesAWrongPassword()
        {
            Assert.NotNull(_api.GetAlbums());

            // The server answers code 1 with "invalid login" when no account matches both email
            // and password, and the wrapper carries both into the exception.
            SmugMugApiException ex = Assert.Throws<SmugMugApiException>(delegate { new SmugMugApi(StandIn.Email, "wrong"); });
            Assert.Equal(1, ex.ErrorCode);
            Assert.Equal("invalid login", ex.Message);
        }

        [Fact]
        public void LogoutAtFinalizationDoesNotThrowWhenTheServerRefusesIt()
        {
            // a session the server no longer knows: its logout fails
            SmugMugApi expired = StandIn.Login();
            GC.SuppressFinalize(expired);
            // A key the server never issued makes the logout in Finalize draw the server's
            // invalid-session failure, code 3; suppressing finalization above keeps the GC from
            // running it a second time.
            typeof(SmugMugApi).GetField("_sessionKey", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(expired, "expired");

            // Finalize is protected, so reflection calls it; any exception it let out would arrive
            // wrapped in TargetInvocationException and fail the test.
            typeof(SmugMugApi).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(expired, null);
        }

        [Fact]
        public void CreateAlbumFilesEachAlbumUnderItsOwnCategoryAndSubCategory()
        {
            CreateAlbumArguments args = new CreateAlbumArguments();
            args.Name = "Party";
            args.Category = "Family";
            args.SubCategory = "Birthdays";
            _api.CreateAlbum(args);
            args.Name = "Rome";
            args.Category = "Travel";
            args.SubCategory = "Trips";
            _api.CreateAlbum(args);

            SmugMugAlbumInfo party = Album("Party");
            // The arguments object is reused, so the second album also checks that one creation's
            // category and subcategory do not carry over to the next.
            Assert.Equal(1, party.Category.CategoryID);
            Assert.Equal("Family", party.Category.CategoryName);
            Assert.Equal(12, party.SubCategory.SubCategoryID);
            Assert.Equal("Birthdays", party.SubCategory.SubCategoryName);
            SmugMugAlbumInfo rome = Album("Rome");
            Assert.Equal("Travel", rome.Category.CategoryName);
            Assert.Equal(31, rome.SubCategory.SubCategoryID);
            Assert.Equal("Trips", rome.SubCategory.SubCategoryName);
        }

        [Fact]
        public void GetCategoriesListsTheAccountsCategories()
        {
            Dictionary<int, string> categories = _api.GetCategories();
            // Three categories in all; ids map to names as the account holds them.
            Assert.Equal(3, categories.Count);
            Assert.Equal("Family", categories[1]);
            Assert.Equal("Other", categories[2]);
        }

        [Fact]
        public void GetSubCategoriesListsThemAndIsEmptyWhenThereAreNone()
        {
            Dictionary<int, string> subCategories = _api.GetSubCategories("Family");
            Assert.Equal(2, subCategories.Count);
            Assert.Equal("Birthdays", subCategories[12]);

            // For a category with no subcategories the server answers code 15; the wrapper gives
            // an empty dictionary rather than throwing.
            Assert.Empty(_api.GetSubCategories("Other"));
        }

        [Fact]
        public void CreateAlbumMakesAPrivateAlbumWithADescription()
        {
            // The non-ASCII letter must survive the request's encoding for the listed album to be
            // found by the same name.
            string name = "Café " + StandIn.NewAlbumName();
            CreateAlbumArguments args = new CreateAlbumArguments();
            args.Name = name;
            args.Category = "Other";
            args.Description = "a private one";
            args.Public = false;
            SmugMugAlbumInfo created = _api.CreateAlbum(args);

            SmugMugAlbumInfo listed = Album(name);
            Assert.True(created.AlbumID > 0);
            Assert.Equal(created.AlbumID, listed.AlbumID);
            Assert.Equal(created.AlbumKey, listed.AlbumKey);
            Assert.Equal("Other", listed.Category.CategoryName);
            // A category given with no subcategory leaves the album without one.
            Assert.Null(listed.SubCategory);
        }

        [Fact]
        public void PostPicturesToANewAlbumTakesTheXmpAndDeletesTheFile()
        {
            string name = StandIn.NewAlbumName();
            string file = StandIn.CopyOf("first.jpg");
            PostPicturesToSmugMugArguments args = new PostPicturesToSmugMugArguments();
            args.AlbumName = name;
            args.DeleteAfterUpload = true;
            _api.PostPicturesToSmugMug(new List<string>(new string[] { file }), args);

            // DeleteAfterUpload removed the local copy, and the album, missing before the upload,
            // was created.
            Assert.False(File.Exists(file));
            Assert.NotNull(Album(name));
            GetImagesInfoArguments infoArgs = new GetImagesInfoArguments();
            infoArgs.AlbumName = name;
            SmugMugImageInfo info = _api.GetImagesInfo(infoArgs)[0];
            Assert.Equal("first.jpg", info.FileName);
            // The arguments give neither caption nor keywords, so both come from the file's XMP;
            // the keyword list ends with a semicolon.
            Assert.Equal("harbour;boats;", info.KeyWords);
            Assert.Equal("Boats in the harbour", info.ImageCaption);
        }

        [Fact]
        public void PostPicturesWithReturnInfoGivesEachImage()
        {
            SmugMugImagesInfo infos = Upload(StandIn.NewAlbumName(), "first.jpg", "second.jpg");

            Assert.Equal(2, infos.Length);
            Assert.Equal("second.jpg", infos[1].FileName);
            Assert.Equal("sunset;", infos[1].KeyWords);
            Assert.Equal("Evening sun", infos[1].ImageCaption);
            // The server measures width and height from the uploaded bytes: 20 by 10 for
            // second.jpg.
            Assert.Equal(20, infos[1].Width);
            Assert.Equal(10, infos[1].Height);
            Assert.Equal(new FileInfo(StandIn.Data("data/second.jpg")).Length, infos[1].Size);
            // The server's Position is 1 plus the image's index among its album's images in upload
            // order, so the second of two gives 2.
            Assert.Equal(2, infos[1].Position);
            Assert.False(infos[1].Hidden);
        }

        [Fact]
        public void DownloadImagesSavesTheAlbumsFiles()
        {
            string name = StandIn.NewAlbumName();
            Upload(name, "first.jpg", "second.jpg");
            DownloadImagesArguments args = new DownloadImagesArguments();
            args.AlbumName = name;
            args.DownloadLocation = Path.Combine(StandIn.NewFolder(), "saved");
            _api.DownloadImages(args);

            // The "saved" folder is not created by the test. The files come from each image's
            // OriginalURL, which the server answers with the uploaded bytes unchanged.
            Assert.Equal(File.ReadAllBytes(StandIn.Data("data/first.jpg")), File.ReadAllBytes(Path.Combine(args.DownloadLocation, "first.jpg")));
            Assert.Equal(File.ReadAllBytes(StandIn.Data("data/second.jpg")), File.ReadAllBytes(Path.Combine(args.DownloadLocation, "second.jpg")));
        }

        [Fact]
        public void GetImagesAttachesTheExifAndLoadsTheBitmap()
        {
            string name = StandIn.NewAlbumName();
            Upload(name, "first.jpg");
            GetImagesArguments args = new GetImagesArguments();
            args.AlbumName = name;

            foreach (SmugMugImage image in _api.GetImages(args))
            {
                Assert.Equal("Canon", image.ImageInfo.EXIFData.Make);
                // The bitmap is loaded from the downloaded original; disposing each image releases
                // it.
                Assert.Equal(16, image.Image.Width);
                Assert.Equal(12, image.Image.Height);
                image.Dispose();
            }
        }

        [Fact]
        public void GetImageInfoReadsOneImage()
        {
            SmugMugImageInfo uploaded = Upload(StandIn.NewAlbumName(), "second.jpg")[0];

            SmugMugImageInfo info = _api.GetImageInfo(new GetImageInfoArguments(uploaded.ImageID, uploaded.ImageKey));
            Assert.Equal("second.jpg", info.FileName);
            // An equal MD5 shows the server still holds the bytes the upload returned info for.
            Assert.Equal(uploaded.Md5Checksum, info.Md5Checksum);
            Assert.Equal("sunset;", info.KeyWords);
            // The camera make is filled in from a separate EXIF call.
            Assert.Equal("NIKON", info.EXIFData.Make);
        }

        [Fact]
        public void GetImagesInfoListsTheAlbumWithExif()
        {
            string name = StandIn.NewAlbumName();
            Upload(name, "first.jpg", "second.jpg");
            GetImagesInfoArguments args = new GetImagesInfoArguments();
            args.AlbumName = name;

            SmugMugImagesInfo infos = _api.GetImagesInfo(args);
            Assert.Equal(2, infos.Length);
            Assert.Equal("first.jpg", infos[0].FileName);
            Assert.Equal("D90", infos[1].EXIFData.Model);
        }

        [Fact]
        public void SetImageInfoChangesTheImageAndMovesIt()
        {
            SmugMugImageInfo uploaded = Upload(StandIn.NewAlbumName(), "first.jpg")[0];
            string other = StandIn.NewAlbumName();
            CreateAlbumArguments albumArgs = new CreateAlbumArguments();
            albumArgs.Name = other;
            SmugMugAlbumInfo otherAlbum = _api.CreateAlbum(albumArgs);

            SetImageInfoArguments args = new SetImageInfoArguments(uploaded.ImageID, uploaded.ImageKey);
            args.Caption = "new caption";
            args.Keywords = "one;two";
            args.Hidden = true;
            args.AlbumName = other;
            SmugMugImageInfo info = _api.SetImageInfo(args);

            Assert.Equal("new caption", info.ImageCaption);
            Assert.Equal("one;two", info.KeyWords);
            Assert.True(info.Hidden);
            // AlbumID in the info is a string, so the int id of the created album is compared as
            // text.
            Assert.Equal(otherAlbum.AlbumID.ToString(), info.AlbumID);
        }

        [Fact]
        public void GetEXIFDataReadsTheCamera()
        {
            SmugMugImageInfo uploaded = Upload(StandIn.NewAlbumName(), "first.jpg")[0];

            SmugMugImageEXIFData exif = _api.GetEXIFData(new GetEXIFArguments(uploaded.ImageID, uploaded.ImageKey));
            Assert.True(exif.HasEXIFData);
            Assert.Equal(uploaded.ImageID, exif.ImageID);
            Assert.Equal("Canon", exif.Make);
            Assert.Equal("EOS 5D", exif.Model);
            // ISO is the first attribute the server writes as an integer, at index 14 of its list;
            // the others before it are text descriptions.
            Assert.Equal(200, exif.ISO);
        }

        [Fact]
        public void DeleteSmugMugImageRemovesIt()
        {
            string name = StandIn.NewAlbumName();
            SmugMugImagesInfo uploaded = Upload(name, "first.jpg", "second.jpg");

            // This argument type takes the image id as a string.
            Assert.True(_api.DeleteSmugMugImage(new DeleteImageArguments(uploaded[0].ImageID.ToString(), uploaded[0].ImageKey)));
            GetImagesInfoArguments args = new GetImagesInfoArguments();
            args.AlbumName = name;
            SmugMugImagesInfo left = _api.GetImagesInfo(args);
            Assert.Equal(1, left.Length);
            // Only the second upload is left.
            Assert.Equal(uploaded[1].ImageID, left[0].ImageID);
        }

        [Fact]
        public void DeleteSmugMugAlbumRemovesEveryAlbumOfThatName()
        {
            string name = StandIn.NewAlbumName();
            CreateAlbumArguments args = new CreateAlbumArguments();
            args.Name = name;
            _api.CreateAlbum(args);
            // Two albums with the same name; deleting by name removes both, so none is found
            // afterwards.
            _api.CreateAlbum(args);

            Assert.True(_api.DeleteSmugMugAlbum(name));
            Assert.Null(Album(name));
        }

        [Fact]
        public void GetAlbumURLJoinsIdAndKey()
        {
            string name = StandIn.NewAlbumName();
            CreateAlbumArguments args = new CreateAlbumArguments();
            args.Name = name;
            SmugMugAlbumInfo album = _api.CreateAlbum(args);

            // Without a trailing slash on the base, the URL still gets one before the id_key part.
            // For an album that is not found only the base comes back, here passed with its slash.
            Assert.Equal("http://someone.example.com/" + album.AlbumID + "_" + album.AlbumKey, _api.GetAlbumURL(name, "http://someone.example.com"));
            Assert.Equal("http://someone.example.com/", _api.GetAlbumURL("no such album", "http://someone.example.com/"));
        }

        [Fact]
        public void UploadTakesGivenCaptionOverTheXmpAndNeedsTheFile()
        {
            PostPicturesToSmugMugArguments args = new PostPicturesToSmugMugArguments();
            args.AlbumName = StandIn.NewAlbumName();
            args.Caption = "given";
            SmugMugImageInfo info = _api.PostPicturesToSmugMugWithReturnInfo(new List<string>(new string[] { StandIn.CopyOf("second.jpg") }), args)[0];
            // A given caption wins over the XMP one, while keywords still come from the XMP.
            Assert.Equal("given", info.ImageCaption);
            Assert.Equal("sunset;", info.KeyWords);

            // A path with no file behind it fails with FileNotFoundException.
            Assert.Throws<FileNotFoundException>(delegate { _api.PostPicturesToSmugMug(new List<string>(new string[] { "/no/such/file.jpg" }), args); });
        }

        [Fact]
        public void UnknownAlbumsAndCategories()
        {
            GetImagesArguments imagesArgs = new GetImagesArguments();
            imagesArgs.AlbumName = "no such album";
            // An unknown album name makes GetImages throw, while GetImagesInfo returns null.
            Assert.Throws<ArgumentException>(delegate { _api.GetImages(imagesArgs); });
            GetImagesInfoArguments infoArgs = new GetImagesInfoArguments();
            infoArgs.AlbumName = "no such album";
            Assert.Null(_api.GetImagesInfo(infoArgs));

            // 8 is the server's invalid-category code.
            Assert.Equal(8, Assert.Throws<SmugMugApiException>(delegate { _api.GetSubCategories("Nothing"); }).ErrorCode);

            string name = StandIn.NewAlbumName();
            CreateAlbumArguments albumArgs = new CreateAlbumArguments();
            albumArgs.Name = name;
            albumArgs.Category = "Nothing";
            _api.CreateAlbum(albumArgs);
            // The server files an album whose category is not the account's under no category.
            Assert.Null(Album(name).Category);
        }

        [Fact]
        public void SetImageInfoLeavesWhatIsNotGiven()
        {
            SmugMugImageInfo uploaded = Upload(StandIn.NewAlbumName(), "first.jpg")[0];

            // No field is set. The server changes only fields whose parameters arrive, so caption,
            // keywords, album and hidden stay as uploaded.
            SmugMugImageInfo info = _api.SetImageInfo(new SetImageInfoArguments(uploaded.ImageID, uploaded.ImageKey));
            Assert.Equal("Boats in the harbour", info.ImageCaption);
            Assert.Equal("harbour;boats;", info.KeyWords);
            Assert.Equal(uploaded.AlbumID, info.AlbumID);
            Assert.False(info.Hidden);
        }

        [Fact]
        public void SmugMugApiExceptionReadsAnErrorReplyAndSurvivesSerialization()
        {
            XmlDocument reply = new XmlDocument();
            reply.LoadXml("<rsp stat=\"fail\"><err code=\"18\" msg=\"invalid API key\"/></rsp>");
            SmugMugApiException ex = new SmugMugApiException(reply);
            Assert.Equal(18, ex.ErrorCode);
            Assert.Equal("invalid API key", ex.Message);
            // ToString gives the stat, the code and the message in this fixed form.
            Assert.Equal("Execution failed. Error 'fail' code 18 (invalid API key)", ex.ToString());

            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, ex);
            stream.Position = 0;
            SmugMugApiException copy = (SmugMugApiException)new BinaryFormatter().Deserialize(stream);
            // Equal ToString output shows the round trip keeps the stat, code and message.
            Assert.Equal(ex.ToString(), copy.ToString());

            // The string-only constructor makes that string the Message.
            Assert.Equal("no album", new SmugMugApiException("no album").Message);
        }
    }
}
