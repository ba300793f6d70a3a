/*
 * Pairs an image's info with a System.Drawing image downloaded over HTTP from the info's
 * OriginalURL, either at construction or on the first read of Image. SmugMugImage owns the
 * downloaded image and releases it in Dispose, after which a lazy instance downloads it again on
 * the next read. SmugMugImages copies an array or list of these into its own array and returns an
 * enumerator that walks it from index 0.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Drawing;
using System.IO;

namespace SmugMugApiWrapper
{
    public class SmugMugImage : IDisposable
    {
        private Image _image;
        private SmugMugImageInfo _info;
        /// <summary>
        /// Defaults to true, so the single-argument constructor defers the download to the first
        /// read of Image.
        /// </summary>
        private bool _lazyImageLoading = true;

        public SmugMugImage(SmugMugImageInfo info, bool lazyImageLoading)
        {
            _info = info;
            _lazyImageLoading = lazyImageLoading;

            // With lazy loading off, the download happens here, and any network or decode error
            // comes out of the constructor.
            if (!_lazyImageLoading)
            {
                LoadImage();
            }
        }

        public SmugMugImage(SmugMugImageInfo info)
        {
            _info = info;
        }

        void LoadImage()
        {
            try
            {
                // A null OriginalURL makes Create throw, and a URL with a non-HTTP scheme makes
                // the HttpWebRequest cast fail.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(_info.OriginalURL);

                using (WebResponse webResponse = httpWebRequest.GetResponse())
                {
                    using (Stream stream = webResponse.GetResponseStream())
                    {
                        // The image reads its stream for as long as it lives, so it is given a
                        // copy that stays open, not the response stream.
                        MemoryStream copy = new MemoryStream();
                        stream.CopyTo(copy);
                        // Rewinds to the start after copying; otherwise FromStream would begin
                        // reading at the end of the copied data.
                        copy.Position = 0;
                        _image = Image.FromStream(copy);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public SmugMugImageInfo ImageInfo
        {
            get
            {
                return _info;
            }
        }

        public Image Image
        {
            get
            {
                // Eager instances never reload here, so after Dispose their Image returns null.
                if (_lazyImageLoading && _image == null)
                {
                    LoadImage();
                }

                return _image;
            }
        }

        /// <summary>
        /// Clears the field after releasing the image, so a second call finds null and does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (_image != null)
            {
                _image.Dispose();
            }
            _image = null;
        }
    }

    public class SmugMugImages : System.Collections.IEnumerable
    {
        private SmugMugImage[] _images;

        /// <summary>
        /// Copies the element references into a new array, so later changes to the caller's array
        /// do not affect this collection. A null argument throws when its Length is read.
        /// </summary>
        public SmugMugImages(SmugMugImage[] imageArray)
        {
            _images = new SmugMugImage[imageArray.Length];

            for (int i = 0; i < imageArray.Length; i++)
                _images[i] = imageArray[i];
        }

        public SmugMugImages(List<SmugMugImage> imageList)
        {
            _images = imageList.ToArray();
        }

        public int Length
        {
            get
            {
                return _images.Length;
            }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Each call returns a new enumerator positioned before the first element of the shared
            // internal array.
            return new SmugMugImageEnum(_images);
        }
    }

    public class SmugMugImageEnum : System.Collections.IEnumerator
    {
        private SmugMugImage[] _images;

        // Enumerators are positioned before the first element
        // until the first MoveNext() call.
        int position = -1;

        public SmugMugImageEnum(SmugMugImage[] list)
        {
            _images = list;
        }

        public object Current
        {
            get
            {
                try
                {
                    // At position -1 before the first MoveNext, or past the end, the index fails
                    // and is reported as an InvalidOperationException.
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
            // Keeps incrementing past the end. For example, with 2 images the calls return true,
            // true, false, false, and so on.
            position++;
            return (position < _images.Length);
        }

        public void Reset()
        {
            position = -1;
        }
    }
}
