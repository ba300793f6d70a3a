/*
 * Turns a camera-data XML reply into a read-only record: the constructor reads each value from the
 * attributes of the /rsp/Image element once, and the properties only return what it stored. No
 * member but the constructor writes the fields, so nothing changes them after construction. Text
 * values are copied as they arrive, while integer values go through Convert.ToInt32, so a bad
 * number makes the constructor throw and no object is produced. Callers should check HasEXIFData
 * first, because the other properties look the same whether a value was absent or the whole reply
 * was skipped.
 */
using System;
using System.Xml;

namespace SmugMugApiWrapper
{
    /// <summary>
    /// Camera data for one image. Fields are filled only when the reply carries a positive ID;
    /// otherwise all stay at their defaults.
    /// </summary>
    public class SmugMugImageEXIFData
    {
        /// <summary>
        /// True only when the reply's ID parsed to a number above 0; it is set before any other
        /// field is read.
        /// </summary>
        private bool _hasEXIFData;
        /// <summary>
        /// Holds the parsed ID even when it is not positive, so a reply with ID "-1" gives ImageID
        /// -1 while HasEXIFData stays false.
        /// </summary>
        private int _ImageID;
        /// <summary>
        /// String fields stay null, not empty, when their attribute is missing, which lets callers
        /// tell an absent value from an empty one.
        /// </summary>
        private string _ImageKey;
        private string _DateTime;
        private string _DateTimeOriginal;
        private string _DateTimeDigitized;
        private string _Make;
        private string _Model;
        private string _ExposureTime;
        private string _Aperture;
        /// <summary>
        /// Integer fields stay 0 when missing, so a reported value of 0 and an absent one cannot be
        /// told apart.
        /// </summary>
        private int _ISO;
        private string _FocalLength;
        private string _FocalLengthIn35mmFilm;
        private string _CCDWidth;
        private string _CompressedBitsPerPixel;
        private int _Flash;
        private int _Metering;
        private int _ExposureProgram;
        private string _ExposureBiasValue;
        private int _ExposureMode;
        private int _LightSource;
        private int _WhiteBalance;
        private string _DigitalZoomRatio;
        private int _Contrast;
        private int _Saturation;
        private int _Sharpness;
        private string _SubjectDistance;
        private string _SubjectDistanceRange;
        private int _SensingMethod;
        private string _ColorSpace;
        private string _Brightness;

        /// <summary>
        /// False means every other property except ImageID holds its default value.
        /// </summary>
        public bool HasEXIFData
        {
            get
            {
                return _hasEXIFData;
            }
        }

        public int ImageID
        {
            get
            {
                return _ImageID;
            }
        }

        public string ImageKey
        {
            get
            {
                return _ImageKey;
            }
        }

        public string DateTime
        {
            get
            {
                return _DateTime;
            }
        }

        public string DateTimeOriginal
        {
            get
            {
                return _DateTimeOriginal;
            }
        }

        public string DateTimeDigitized
        {
            get
            {
                return _DateTimeDigitized;
            }
        }

        public string Make
        {
            get
            {
                return _Make;
            }
        }

        public string Model
        {
            get
            {
                return _Model;
            }
        }

        public string ExposureTime
        {
            get
            {
                return _ExposureTime;
            }
        }

        public string Aperture
        {
            get
            {
                return _Aperture;
            }
        }

        public int ISO
        {
            get
            {
                return _ISO;
            }
        }

        public string FocalLength
        {
            get
            {
                return _FocalLength;
            }
        }

        public string FocalLengthIn35mmFilm
        {
            get
            {
                return _FocalLengthIn35mmFilm;
            }
        }

        public string CCDWidth
        {
            get
            {
                return _CCDWidth;
            }
        }

        public string CompressedBitsPerPixel
        {
            get
            {
                return _CompressedBitsPerPixel;
            }
        }

        public int Flash
        {
            get
            {
                return _Flash;
            }

        }

        public int Metering
        {
            get
            {
                return _Metering;
            }
        }

        public int ExposureProgram
        {
            get
            {
                return _ExposureProgram;
            }
        }

        public string ExposureBiasValue
        {
            get
            {
                return _ExposureBiasValue;
            }
        }

        public int ExposureMode
        {
            get
            {
                return _ExposureMode;
            }
        }

        public int LightSource
        {
            get
            {
                return _LightSource;
            }
        }

        public int WhiteBalance
        {
            get
            {
                return _WhiteBalance;
            }
        }

        public string DigitalZoomRatio
        {
            get
            {
                return _DigitalZoomRatio;
            }
        }

        public int Contrast
        {
            get
            {
                return _Contrast;
            }
        }

        public int Saturation
        {
            get
            {
                return _Saturation;
            }
        }

        public int Sharpness
        {
            get
            {
                return _Sharpness;
            }
        }

        public string SubjectDistance
        {
            get
            {
                return _SubjectDistance;
            }
        }

        public string SubjectDistanceRange
        {
            get
            {
                return _SubjectDistanceRange;
            }
        }

        public int SensingMethod
        {
            get
            {
                return _SensingMethod;
            }
        }

        public string ColorSpace
        {
            get
            {
                return _ColorSpace;
            }
        }

        public string Brightness
        {
            get
            {
                return _Brightness;
            }
        }

        /// <summary>
        /// Throws NullReferenceException if the reply has no /rsp/Image element.
        /// </summary>
        public SmugMugImageEXIFData(XmlDocument x)
        {
            // The attribute collection is read once and reused; each attribute below is looked up
            // twice, once for the null check and once for its text. Lookups match names exactly,
            // so case matters for every key.
            XmlAttributeCollection xa = x.SelectSingleNode("/rsp/Image").Attributes;

            // The attribute here is "ID" in capitals, unlike "id" in the image-info reply; a wrong
            // case reads as 0 and skips every other field.
            _ImageID = (xa.GetNamedItem("ID") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("ID").InnerText));

            // Only an ID above 0 marks the reply as describing an image.
            if (_ImageID > 0)
            {
                // Set before the remaining parses; if any of them throws, the constructor fails
                // and the caller never gets a half-filled object.
                _hasEXIFData = true;

                // Key is optional; when missing, ImageKey stays null.
                if (xa.GetNamedItem("Key") != null)
                {
                    _ImageKey = xa.GetNamedItem("Key").InnerText;
                }

                // Date values are stored as the text sent and are not parsed, so their format is
                // whatever the reply uses; an empty attribute gives an empty string.
                if (xa.GetNamedItem("DateTime") != null)
                {
                    _DateTime = xa.GetNamedItem("DateTime").InnerText;
                }

                if (xa.GetNamedItem("DateTimeOriginal") != null)
                {
                    _DateTimeOriginal = xa.GetNamedItem("DateTimeOriginal").InnerText;
                }

                if (xa.GetNamedItem("DateTimeDigitized") != null)
                {
                    _DateTimeDigitized = xa.GetNamedItem("DateTimeDigitized").InnerText;
                }

                // Make and Model are copied without trimming, so any spaces in the reply stay in
                // the value.
                if (xa.GetNamedItem("Make") != null)
                {
                    _Make = xa.GetNamedItem("Make").InnerText;
                }

                if (xa.GetNamedItem("Model") != null)
                {
                    _Model = xa.GetNamedItem("Model").InnerText;
                }

                if (xa.GetNamedItem("ExposureTime") != null)
                {
                    _ExposureTime = xa.GetNamedItem("ExposureTime").InnerText;
                }

                if (xa.GetNamedItem("Aperture") != null)
                {
                    _Aperture = xa.GetNamedItem("Aperture").InnerText;
                }

                // Integer fields default to 0 when absent, but non-numeric text throws a
                // FormatException.
                _ISO = (xa.GetNamedItem("ISO") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("ISO").InnerText));

                // Values such as focal length, aperture and exposure are kept as raw strings, so
                // any formatting the service uses is left untouched.
                if (xa.GetNamedItem("FocalLength") != null)
                {
                    _FocalLength = xa.GetNamedItem("FocalLength").InnerText;
                }

                if (xa.GetNamedItem("FocalLengthIn35mmFilm") != null)
                {
                    _FocalLengthIn35mmFilm = xa.GetNamedItem("FocalLengthIn35mmFilm").InnerText;
                }

                if (xa.GetNamedItem("CCDWidth") != null)
                {
                    _CCDWidth = xa.GetNamedItem("CCDWidth").InnerText;
                }

                if (xa.GetNamedItem("CompressedBitsPerPixel") != null)
                {
                    _CompressedBitsPerPixel = xa.GetNamedItem("CompressedBitsPerPixel").InnerText;
                }

                // Flash holds the numeric code as sent, with no range check; for example
                // Flash="16" stores 16, while Flash="" throws a FormatException.
                _Flash = (xa.GetNamedItem("Flash") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("Flash").InnerText));

                _Metering = (xa.GetNamedItem("Metering") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("Metering").InnerText));

                // Numbers outside the int range, such as 3000000000, throw an OverflowException
                // rather than a FormatException.
                _ExposureProgram = (xa.GetNamedItem("ExposureProgram") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("ExposureProgram").InnerText));

                if (xa.GetNamedItem("ExposureBiasValue") != null)
                {
                    _ExposureBiasValue = xa.GetNamedItem("ExposureBiasValue").InnerText;
                }

                _ExposureMode = (xa.GetNamedItem("ExposureMode") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("ExposureMode").InnerText));

                _LightSource = (xa.GetNamedItem("LightSource") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("LightSource").InnerText));

                // Each integer field is assigned in every case, to the parsed value or to 0,
                // unlike the string fields, which are only written when their attribute is
                // present.
                _WhiteBalance = (xa.GetNamedItem("WhiteBalance") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("WhiteBalance").InnerText));

                if (xa.GetNamedItem("DigitalZoomRatio") != null)
                {
                    _DigitalZoomRatio = xa.GetNamedItem("DigitalZoomRatio").InnerText;
                }

                _Contrast = (xa.GetNamedItem("Contrast") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("Contrast").InnerText));

                _Saturation = (xa.GetNamedItem("Saturation") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("Saturation").InnerText));

                _Sharpness = (xa.GetNamedItem("Sharpness") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("Sharpness").InnerText));

                // SubjectDistance and its range are kept as text, so a numeric value arrives as a
                // string and must be parsed by the caller if a number is needed.
                if (xa.GetNamedItem("SubjectDistance") != null)
                {
                    _SubjectDistance = xa.GetNamedItem("SubjectDistance").InnerText;
                }

                if (xa.GetNamedItem("SubjectDistanceRange") != null)
                {
                    _SubjectDistanceRange = xa.GetNamedItem("SubjectDistanceRange").InnerText;
                }

                // Convert.ToInt32(string) parses with the current culture, so a sign or digit form
                // that culture rejects throws here as well.
                _SensingMethod = (xa.GetNamedItem("SensingMethod") == null ? 0 : Convert.ToInt32(xa.GetNamedItem("SensingMethod").InnerText));
                // ColorSpace is kept as a string, so a numeric value from the reply is returned as
                // text rather than as an int.
                if (xa.GetNamedItem("ColorSpace") != null)
                {
                    _ColorSpace = xa.GetNamedItem("ColorSpace").InnerText;
                }

                // Brightness is the last value read; when the ID check fails, the constructor ends
                // without reaching any of these reads.
                if (xa.GetNamedItem("Brightness") != null)
                {
                    _Brightness = xa.GetNamedItem("Brightness").InnerText;
                }
            }
        }
    }
}
