/*
 * Plain argument holders for album, category, image upload, download, EXIF and image-info
 * operations. Each is a set of fields behind get/set properties, with no validation or behaviour
 * of its own. Most string fields default to the empty string, so an unset value reads as "" rather
 * than null. The exceptions are the EXIF password and image key and the image key in
 * GetImageInfoArguments, which stay null unless set. Some classes fix their identifying values at
 * construction and expose them read-only, while the upload arguments carry two constant values
 * that no setter can change.
 */
using System;

namespace SmugMugApiWrapper
{
    /// <summary>
    /// Internal, empty and stateless, and none of the argument classes in this file derive from it.
    /// </summary>
    class SmugMugArguments
    {
        public SmugMugArguments()
        {
        }
    }

    /// <summary>
    /// Identifies one image by both an ID and a key. Both are strings here, not an int as in the
    /// EXIF and image-info classes, and both can be changed after construction.
    /// </summary>
    public class DeleteImageArguments
    {
        private string _imageID = "";
        private string _imageKey = "";

        public string ImageId
        {
            get
            {
                return _imageID;
            }
            set
            {
                _imageID = value;
            }
        }

        public string ImageKey
        {
            get
            {
                return _imageKey;
            }
            set
            {
                _imageKey = value;
            }
        }

        public DeleteImageArguments(string imageId, string imageKey)
        {
            _imageID = imageId;
            _imageKey = imageKey;
        }
    }

    /// <summary>
    /// Settings for a new album. It has no explicit constructor, so a fresh instance is an unnamed,
    /// unprotected, public album with empty category, subcategory, description and key until
    /// properties are set.
    /// </summary>
    public class CreateAlbumArguments
    {
        private string _albumToCreate = "";
        private string _category = "";
        private string _subCategory = "";
        private string _description = "";
        private string _albumKey = "";
        /// <summary>
        /// Protected defaults to false and Public to true. The two are independent flags, each set
        /// separately.
        /// </summary>
        private bool _protected=false;
        private bool _public = true;

        public string AlbumKey
        {
            get
            {
                return _albumKey;
            }
            set
            {
                _albumKey = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public bool Public
        {
            get
            {
                return _public;
            }
            set
            {
                _public = value;
            }

        }

        /// <summary>
        /// Name reads and writes the field holding the name of the album to create.
        /// </summary>
        public string Name
        {
            get
            {
                return _albumToCreate;
            }
            set
            {
                _albumToCreate = value;
            }
        }

        public string Category
        {
            get
            {
                return _category;
            }
            set
            {
                _category = value;
            }
        }

        public string SubCategory
        {
            get
            {
                return _subCategory;
            }
            set
            {
                _subCategory = value;
            }
        }

        public bool Protected
        {
            get
            {
                return _protected;
            }
            set
            {
                _protected = value;
            }

        }
    }

    /// <summary>
    /// Carries only a category name, which the constructor sets and the setter can replace.
    /// </summary>
    public class CreateCategoriesArguments
    {
        private string _categoryToCreate = "";

        public CreateCategoriesArguments(string categoryToCreate)
        {
            _categoryToCreate = categoryToCreate;
        }
        
        public string Name
        {
            get
            {
                return _categoryToCreate;
            }

            set
            {
                _categoryToCreate = value;
            }
        }
    }

    /// <summary>
    /// Upload arguments with no explicit constructor, so every string starts empty and
    /// DeleteAfterUpload starts false until set.
    /// </summary>
    public class PostPicturesToSmugMugArguments
    {
        private string _smugmugAlbumName = "";
        private string _smugmugFileName = "";
        private string _smugmugCaption = "";
        private string _smugmugKeywords = "";
        /// <summary>
        /// Version and ResponseType are readonly and have getter-only properties, so every instance
        /// reports the same two constant values.
        /// </summary>
        private readonly string _smugmugVersion = "1.2.0";
        private readonly string _smugmugResponseType = "REST";
        private string _smugmugImageId = "";
        private string _smugmugImageKey = "";
        /// <summary>
        /// Latitude, longitude and altitude are held as strings, not numbers, so no range or format
        /// is checked here. They start empty.
        /// </summary>
        private string _smugmugLatitude = "";
        private string _smugmugLongitude = "";
        private string _smugmugAltitude = "";
        /// <summary>
        /// Off by default, and this class only stores the flag.
        /// </summary>
        private bool _deleteAfterUpload = false;
        
        public bool DeleteAfterUpload
        {
            get
            {
                return _deleteAfterUpload;
            }
            set
            {
                _deleteAfterUpload = value;
            }
        }

        public string ImageKey
        {
            get
            {
                return _smugmugImageKey;
            }
            set
            {
                _smugmugImageKey = value;
            }
        }

        public string ImageId
        {
            get
            {
                return _smugmugImageId;
            }
            set
            {
                _smugmugImageId = value;
            }
        }

        public string Version
        {
            get
            {
                return _smugmugVersion;
            }
        }

        public string ResponseType
        {
            get
            {
                return _smugmugResponseType;
            }
        }

        public string Latitude
        {
            get
            {
                return _smugmugLatitude;
            }
            set
            {
                _smugmugLatitude = value;
            }
        }

        public string Longitude
        {
            get
            {
                return _smugmugLongitude;
            }
            set
            {
                _smugmugLongitude = value;
            }
        }

        public string Altitude
        {
            get
            {
                return _smugmugAltitude;
            }
            set
            {
                _smugmugAltitude = value;
            }
        }

        public string AlbumName
        {
            get
            {
                return _smugmugAlbumName;
            }
            set
            {
                _smugmugAlbumName = value;
            }
        }

        public string FileName
        {
            get
            {
                return _smugmugFileName;
            }
            set
            {
                _smugmugFileName = value;
            }
        }

        public string Caption
        {
            get
            {
                return _smugmugCaption;
            }
            set
            {
                _smugmugCaption = value;
            }
        }

        public string Keywords
        {
            get
            {
                return _smugmugKeywords;
            }
            set
            {
                _smugmugKeywords = value;
            }
        }

    }

    /// <summary>
    /// Names an album and a local directory, both empty by default.
    /// </summary>
    public class DownloadImagesArguments
    {
        private string _albumName = "";
        private string _downloadLocation = ""; //local dir
      
        public string AlbumName
        {
            get
            {
                return _albumName;
            }
            set
            {
                _albumName = value;
            }
        }

        public string DownloadLocation
        {
            get
            {
                return _downloadLocation;
            }
            set
            {
                _downloadLocation = value;
            }
        }
       
    }

    /// <summary>
    /// Image ID is an int here, whereas DeleteImageArguments holds it as a string. The password and
    /// key have no initialiser, so they are null unless a constructor or setter supplies them.
    /// </summary>
    public class GetEXIFArguments
    {
        private int _imageID;
        private string _password;
        private string _imageKey;

        public string ImageKey
        {
            get
            {
                return _imageKey;
            }
            set
            {
                _imageKey= value;
            }
        }

        public int ImageID
        {
            get
            {
                return _imageID;
            }
            set
            {
                _imageID = value;
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }

        /// <summary>
        /// Leaves Password null; use the three-argument overload or the setter to supply one.
        /// </summary>
        public GetEXIFArguments(int imageID, string imageKey)
        {
            _imageID = imageID;
            _imageKey = imageKey;
        }

        public GetEXIFArguments(int imageID, string imageKey, string password)
        {
            _imageID = imageID;
            _imageKey = imageKey;
            _password = password;
        }
    }

    /// <summary>
    /// Holds only an album name defaulting to empty, with the same shape as GetImagesArguments
    /// below.
    /// </summary>
    public class GetImagesInfoArguments
    {
        private string _albumName = "";

        public string AlbumName
        {
            get
            {
                return _albumName;
            }
            set
            {
                _albumName = value;
            }
        }
    }

    /// <summary>
    /// Holds only an album name defaulting to empty.
    /// </summary>
    public class GetImagesArguments
    {
        private string _albumName = "";

        public string AlbumName
        {
            get
            {
                return _albumName;
            }
            set
            {
                _albumName = value;
            }
        }
    }

    /// <summary>
    /// Image ID and key are fixed by the constructor and exposed read-only. Album name, caption and
    /// keywords start as string.Empty and Hidden as false, and all four are settable.
    /// </summary>
    public class SetImageInfoArguments
    {
        private string _imageKey = string.Empty;
        private string _albumName = string.Empty;
        private string _caption = string.Empty;
        private string _keywords = string.Empty;
        private bool _hidden;
        private int _imageID;
        
        public string AlbumName
        {
            get
            {
                return _albumName;
            }
            set
            {
                _albumName = value;
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                _caption = value;
            }
        }

        public string Keywords
        {
            get
            {
                return _keywords;
            }
            set
            {
                _keywords = value;
            }
        }

        public bool Hidden
        {
            get
            {
                return _hidden;
            }
            set
            {
                _hidden = value;
            }
        }

        /// <summary>
        /// Has no setter, so the ID chosen at construction cannot change.
        /// </summary>
        public int ImageID
        {
            get
            {
                return _imageID;
            }
        }

        public string ImageKey
        {
            get
            {
                return _imageKey; 
            }
        }

        public SetImageInfoArguments(int imageID, string imageKey)
        {
            _imageID = imageID;
            _imageKey = imageKey;
        }
    }

    /// <summary>
    /// Both identifying values are set once by the only constructor and exposed through getter-only
    /// properties.
    /// </summary>
    public class GetImageInfoArguments
    {
        private int _imageID;
        private string _imageKey;

        public int ImageID
        {
            get
            {
                return _imageID;
            }
        }

        public string ImageKey
        {
            get
            {
                return _imageKey;
            }
        }

        public GetImageInfoArguments(int imageID, string imageKey)
        {
            _imageID = imageID;
            _imageKey = imageKey;
        }
    }
}
