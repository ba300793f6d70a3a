/*
 * Two immutable value holders: one pairs a category ID with its name and the other pairs a
 * subcategory ID with its name. Each is set only through its constructor and read through
 * getter-only properties.
 */
namespace SmugMugApiWrapper
{
    public class SmugMugCategoryInfo
    {
        private int _categoryId;
        private string _categoryName;

        public int CategoryID
        {
            get
            {
                return _categoryId;
            }
        }

        public string CategoryName
        {
            get
            {
                return _categoryName;
            }
        }

        /// <summary>
        /// Takes the ID first and then the name, matching the subcategory constructor.
        /// </summary>
        public SmugMugCategoryInfo(int categoryID, string categoryName)
        {
            _categoryName = categoryName;
            _categoryId = categoryID;
        }
    }

    public class SmugMugSubCategoryInfo
    {
        private int _subCategoryId;
        private string _subCategoryName;

        public int SubCategoryID
        {
            get
            {
                return _subCategoryId;
            }
        }

        public string SubCategoryName
        {
            get
            {
                return _subCategoryName;
            }
        }

        /// <summary>
        /// Neither value is checked, so a null name or any integer ID is stored as given.
        /// </summary>
        public SmugMugSubCategoryInfo(int subCategoryID, string subCategoryName)
        {
            _subCategoryId = subCategoryID;
            _subCategoryName = subCategoryName;
        }
    }

}
