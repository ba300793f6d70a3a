/*
 * Parses the /rsp/Image element of a REST XML response into a read-only record of one image. The
 * record holds the image's ID, key, caption, position, size, dimensions, dates, checksum, flags, a
 * set of differently sized URLs, and the ID of its album. Each attribute is copied only if
 * present, so a missing one leaves its field at the default: null for strings, 0 for numbers,
 * DateTime.MinValue for dates and false for Hidden. EXIFData is the only settable member, and
 * parsing does not fill it. SmugMugImagesInfo stores these records in an array behind an indexer
 * and returns enumerators over it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;

namespace SmugMugApiWrapper
{
    public class SmugMugImageInfo
    {
        private int _imageID;
        private string _imageKey;
        private string _imageCaption;
        private int _position;
        private DateTime _lastUpdated;

        private int _width;
        private int _height;
        private int _size;
        private int _serial;

        private string _fileName;
        private string _md5Checksum;
        private string _waterMark;
        private bool _hidden;
        private string _format;
        private string _keyWords;
        private DateTime _date;

        private string _albumURL;
        private string _tinyURL;
        private string _mediumURL;
        private string _thumbURL;
        private string _largeURL;
        private string _smallURL;
        private string _xLargeURL;
        private string _x2LargeURL;
        private string _x3LargeURL;
        private string _originalURL;

        /// <summary>
        /// Kept as the raw attribute text rather than converted to an int as the image ID is.
        /// </summary>
        private string _albumID;

        /// <summary>
        /// Parsing never touches this, so it stays null until a caller assigns it.
        /// </summary>
        private SmugMugImageEXIFData _exifData;
        public SmugMugImageEXIFData EXIFData
        {
            get
            {
                return _exifData;
            }
            set
            {
                _exifData = value;
            }

        }

        public string ImageKey
        {
            get
            {
                return _imageKey;
            }
        }

        public int ImageID
        {
            get
            {
                return _imageID;
            }
        }

        public string ImageCaption
        {
            get
            {
                return _imageCaption;
            }
        }

        public int Position
        {
            get
            {
                return _position;
            }
        }

        public int Serial
        {
            get
            {
                return _serial;
            }
        }

        public int Size
        {
            get
            {
                return _size;
            }
        }

        public int Width
        {
            get
            {
                return _width;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                return _lastUpdated;
            }
        }

        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        public string Md5Checksum
        {
            get
            {
                return _md5Checksum;
            }
        }

        public string WaterMark
        {
            get
            {
                return _waterMark;
            }
        }

        public bool Hidden
        {
            get
            {
                return _hidden;
            }
        }

        public string Format
        {
            get
            {
                return _format;
            }
        }

        public string KeyWords
        {
            get
            {
                return _keyWords;
            }
        }

        public DateTime Date
        {
            get
            {
                return _date;
            }
        }

        public string AlbumURL
        {
            get
            {
                return _albumURL;
            }
        }

        public string TinyURL
        {
            get
            {
                return _tinyURL;
            }
        }

        public string ThumbURL
        {
            get
            {
                return _thumbURL;
            }
        }

        public string SmallURL
        {
            get
            {
                return _smallURL;
            }
        }

        public string MediumURL
        {
            get
            {
                return _mediumURL;
            }
        }

        public string LargeURL
        {
            get
            {
                return _largeURL;
            }
        }

        public string XLargeURL
        {
            get
            {
                return _xLargeURL;
            }
        }

        public string X2LargeURL
        {
            get
            {
                return _x2LargeURL;
            }
        }

        public string X3LargeURL
        {
            get
            {
                return _x3LargeURL;
            }
        }

        public string OriginalURL
        {
            get
            {
                return _originalURL;
            }
        }

        public string AlbumID
        {
            get
            {
                return _albumID;
            }

        }

        /// <summary>
        /// Requires an Image element under an rsp root. Without it, SelectSingleNode returns null
        /// and reading Attributes throws a NullReferenceException.
        /// </summary>
        public SmugMugImageInfo(XmlDocument xml)
        {
            GetMembersFromXML(xml);
        }

        void GetMembersFromXML(XmlDocument xml)
        {
            // Every lookup below uses an exact, case-sensitive attribute name, so for example "id"
            // and "Key" must appear with exactly that casing.
            XmlAttributeCollection xa = xml.SelectSingleNode("/rsp/Image").Attributes;

            if (xa.GetNamedItem("FileName") != null)
            {
                _fileName = xa.GetNamedItem("FileName").InnerText;
            }

            if (xa.GetNamedItem("Caption") != null)
            {
                _imageCaption = xa.GetNamedItem("Caption").InnerText;
            }

            if (xa.GetNamedItem("id") != null)
            {
                // Convert.ToInt32 uses the current culture and throws FormatException on
                // non-numeric text or OverflowException past Int32, and either error escapes the
                // constructor. For example, "123" gives 123, while an empty attribute throws.
                _imageID = Convert.ToInt32(xa.GetNamedItem("id").InnerText);
            }

            if (xa.GetNamedItem("Key") != null)
            {
                _imageKey = xa.GetNamedItem("Key").InnerText;
            }

            if (xa.GetNamedItem("Keywords") != null)
            {
                _keyWords = xa.GetNamedItem("Keywords").InnerText;
            }

            if (xa.GetNamedItem("Position") != null)
            {
                // Converted by the same rules as id, so a present but non-numeric value throws.
                _position = Convert.ToInt32(xa.GetNamedItem("Position").InnerText);
            }

            if (xa.GetNamedItem("Date") != null)
            {
                // TryParse does not throw. Unparseable text leaves _date at DateTime.MinValue, the
                // same value a missing attribute leaves.
                DateTime.TryParse(xa.GetNamedItem("Date").InnerText, out _date);
            }

            if (xa.GetNamedItem("Format") != null)
            {
                _format = xa.GetNamedItem("Format").InnerText;
            }

            if (xa.GetNamedItem("Serial") != null)
            {
                _serial = Convert.ToInt32(xa.GetNamedItem("Serial").InnerText);
            }

            if (xa.GetNamedItem("Watermark") != null)
            {
                _waterMark = xa.GetNamedItem("Watermark").InnerText;
            }

            if (xa.GetNamedItem("Size") != null)
            {
                // Size is read as an Int32, so a value above 2147483647 throws an
                // OverflowException.
                _size = Convert.ToInt32(xa.GetNamedItem("Size").InnerText);
            }

            if (xa.GetNamedItem("Width") != null)
            {
                _width = Convert.ToInt32(xa.GetNamedItem("Width").InnerText);
            }

            if (xa.GetNamedItem("Height") != null)
            {
                _height = Convert.ToInt32(xa.GetNamedItem("Height").InnerText);
            }

            if (xa.GetNamedItem("MD5Sum") != null)
            {
                _md5Checksum = xa.GetNamedItem("MD5Sum").InnerText;
            }

            if (xa.GetNamedItem("Hidden") != null)
            {
                // Any text other than exactly "0" counts as hidden, so "1" or "false" gives true.
                // An absent attribute leaves the flag false.
                _hidden = (xa.GetNamedItem("Hidden").InnerText != "0");
            }

            if (xa.GetNamedItem("LastUpdated") != null)
            {
                // Parsed the same way as Date, so a failed parse leaves DateTime.MinValue.
                DateTime.TryParse(xa.GetNamedItem("LastUpdated").InnerText, out _lastUpdated);
            }

            if (xa.GetNamedItem("AlbumURL") != null)
            {
                _albumURL = xa.GetNamedItem("AlbumURL").InnerText;
            }

            if (xa.GetNamedItem("TinyURL") != null)
            {
                _tinyURL = xa.GetNamedItem("TinyURL").InnerText;
            }

            if (xa.GetNamedItem("ThumbURL") != null)
            {
                _thumbURL = xa.GetNamedItem("ThumbURL").InnerText;
            }

            if (xa.GetNamedItem("SmallURL") != null)
            {
                _smallURL = xa.GetNamedItem("SmallURL").InnerText;
            }

            if (xa.GetNamedItem("MediumURL") != null)
            {
                _mediumURL = xa.GetNamedItem("MediumURL").InnerText;
            }

            if (xa.GetNamedItem("LargeURL") != null)
            {
                _largeURL = xa.GetNamedItem("LargeURL").InnerText;
            }

            if (xa.GetNamedItem("XLargeURL") != null)
            {
                _xLargeURL = xa.GetNamedItem("XLargeURL").InnerText;
            }

            if (xa.GetNamedItem("X2LargeURL") != null)
            {
                _x2LargeURL = xa.GetNamedItem("X2LargeURL").InnerText;
            }

            if (xa.GetNamedItem("X3LargeURL") != null)
            {
                _x3LargeURL = xa.GetNamedItem("X3LargeURL").InnerText;
            }

            if (xa.GetNamedItem("OriginalURL") != null)
            {
                _originalURL = xa.GetNamedItem("OriginalURL").InnerText;
            }

            if (xa.GetNamedItem("Caption") != null)
            {
                _imageCaption = xa.GetNamedItem("Caption").InnerText;
            }

            // The album ID comes from the id attribute of an Album child of Image, not from
            // Image's own attributes. If the child or its id attribute is missing, AlbumID stays
            // null.
            if (xml.SelectSingleNode("/rsp/Image/Album") != null)
            {
                if (xml.SelectSingleNode("/rsp/Image/Album").Attributes.GetNamedItem("id")!=null)
                {
                    _albumID= xml.SelectSingleNode("/rsp/Image/Album").Attributes.GetNamedItem("id").InnerText;
                }
                
            }
        }
    }
    /// <summary>
    /// An indexed collection of image info whose indexer setter writes into the internal array. It
    /// can replace entries, but Length never changes after construction.
    /// </summary>
    public class SmugMugImagesInfo : IEnumerable
    {
        private SmugMugImageInfo[] _images;

        public SmugMugImageInfo this[int i]
        {
            get
            {
                // An index outside 0 to Length-1 throws IndexOutOfRangeException directly, unlike
                // the enumerator's Current, which converts it.
                return _images[i];
            }

            set
            {
                _images[i] = value;
            }
        }

        public int Length
        {
            get
            {
                return _images.Length;
            }
        }

        public SmugMugImagesInfo(SmugMugImageInfo[] imageArray)
        {
            // Copies references element by element into a new array, so later writes to the
            // caller's array do not show here. A null argument throws.
            _images = new SmugMugImageInfo[imageArray.Length];

            for (int i = 0; i < imageArray.Length; i++)
                _images[i] = imageArray[i];
        }

        public SmugMugImagesInfo(List<SmugMugImageInfo> imageList)
        {
            // ToArray takes a snapshot of the list as it is at construction.
            _images = imageList.ToArray();
        }

        public IEnumerator GetEnumerator()
        {
            // The enumerator shares the internal array, so a write through the indexer during
            // enumeration is visible through Current.
            return new SmugMugImageInfoEnum(_images);
        }
    }

    public class SmugMugImageInfoEnum : IEnumerator
    {
        private SmugMugImageInfo[] _images;

        // Enumerators are positioned before the first element
        // until the first MoveNext() call.
        int position = -1;

        public SmugMugImageInfoEnum(SmugMugImageInfo[] list)
        {
            _images = list;
        }

        /// <summary>
        /// Reports the full array length, regardless of the current position.
        /// </summary>
        public int Count
        {
            get
            {
                return _images.Length;
            }
        }

        public object Current
        {
            get
            {
                try
                {
                    // With position at -1 before MoveNext, or at Length after the end, the index
                    // fails and is reported as an InvalidOperationException.
                    return _images[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        public bool MoveNext()
        {
            position++;
            // Position keeps rising on each call after the end, so MoveNext stays false until
            // Reset sets it back to -1.
            return (position < _images.Length);
        }

        public void Reset()
        {
            position = -1;
        }
    }

}
