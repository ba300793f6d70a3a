/*
 * Holds the identity of one album as read-only values: a numeric ID, a key string and a name, plus
 * optional category and subcategory objects. There are three constructor overloads, each setting
 * more of these values than the last. Any value an overload does not take stays null.
 */
namespace SmugMugApiWrapper
{
    public class SmugMugAlbumInfo
    {
        private int _albumID;
        private string _albumKey;
        private string _albumName;
        private SmugMugCategoryInfo _categoryInfo;
        private SmugMugSubCategoryInfo _subCategoryInfo;

        public int AlbumID
        {
            get
            {
                return _albumID;
            }
        }

        public string AlbumKey
        {
            get
            {
                return _albumKey;

            }
        }

        public string AlbumName
        {
            get
            {
                return _albumName;
            }
        }

        public SmugMugCategoryInfo Category
        {
            get
            {
                return _categoryInfo;
            }
        }

        public SmugMugSubCategoryInfo SubCategory
        {
            get
            {
                return _subCategoryInfo;
            }
        }

        /// <summary>
        /// Leaves Category and SubCategory null, so callers that read them must handle null.
        /// </summary>
        public SmugMugAlbumInfo(int albumID, string albumKey, string albumName)
        {
            _albumName = albumName;
            _albumKey = albumKey;
            _albumID = albumID;
        }

        /// <summary>
        /// This is the only overload that sets a subcategory, and it also sets the category.
        /// </summary>
        public SmugMugAlbumInfo(int albumID, string albumKey, string albumName, SmugMugCategoryInfo category, SmugMugSubCategoryInfo subcategory)
        {
            _albumName = albumName;
            _albumKey = albumKey;
            _albumID = albumID;
            _categoryInfo = category;
            _subCategoryInfo = subcategory;
        }

        /// <summary>
        /// Sets a category but leaves SubCategory null.
        /// </summary>
        public SmugMugAlbumInfo(int albumID, string albumKey, string albumName, SmugMugCategoryInfo category)
        {
            _albumName = albumName;
            _albumKey = albumKey;
            _albumID = albumID;
            _categoryInfo = category;
        }
    }
}
