/*
 * An exception that carries a status string, an integer code and a message from the service. These
 * are filled directly, from a plain string message, or by reading an XML error response. Message
 * returns the stored message rather than the base one, and ToString formats the status, code and
 * message together. The three values are written to serialization data under the keys AltStatus,
 * AltCode and AltMessage and read back under the same keys. The deserializing constructor and
 * GetObjectData must therefore keep using identical key names.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;
using System.Globalization;

namespace SmugMugApiWrapper
{
    [System.Serializable()]
    public class SmugMugApiException :Exception
    {
        /// <summary>
        /// Stays 0 unless the three-argument constructor, the XML parse or deserialization sets it.
        /// </summary>
        private int _errorCode;
        private XmlDocument _RESTXMLReturn;
        /// <summary>
        /// Both start empty, so Message returns empty text rather than null when no constructor
        /// assigns them.
        /// </summary>
        private string _errorStatus = "";
        private string _errorMessage = "";

        public int ErrorCode
        {
            get
            {
                return _errorCode;

            }
        }
        /// <summary>
        /// Leaves the code at 0 and the status and message empty.
        /// </summary>
        public SmugMugApiException()
        { }

        /// <summary>
        /// Does not pass errorMessage to the base class, but Message still returns it because the
        /// override reads the field.
        /// </summary>
        public SmugMugApiException(string errorMessage, string errorStatus, int errorCode)
        {
            _errorCode = errorCode;
            _errorStatus = errorStatus;
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// Expects a root element with a stat attribute and a direct child err element carrying
        /// code and msg attributes. If any of these is absent, the lookups in parseXML hit null and
        /// the exception escapes this constructor.
        /// </summary>
        public SmugMugApiException(XmlDocument errorDocument)
        {
            _RESTXMLReturn = errorDocument;
            parseXML();
        }

        /// <summary>
        /// Stores the message both in the base class and in the field that Message returns.
        /// </summary>
        public SmugMugApiException(string message) : base(message) { _errorMessage = message; }
        public SmugMugApiException(string message, Exception innerException) : base(message, innerException) { _errorMessage = message; }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client. 
        protected SmugMugApiException(SerializationInfo info, StreamingContext context)
        {
            // Extract the current field
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }

            // These keys must match the ones written in GetObjectData, or GetValue throws on
            // deserialization.
            _errorMessage = (string)info.GetValue("AltMessage", typeof(string));
            _errorCode = (int)info.GetValue("AltCode", typeof(int));
            _errorStatus = (string)info.GetValue("AltStatus", typeof(string));
        }

        private void parseXML()
        {
            try
            {
                _errorStatus = _RESTXMLReturn.DocumentElement.Attributes.GetNamedItem("stat").InnerText;
                // SelectSingleNode("err") is relative to the root element, so err must be its
                // direct child. The code attribute "5" gives ErrorCode 5, while non-numeric text
                // throws a FormatException.
                _errorCode = Convert.ToInt32(_RESTXMLReturn.DocumentElement.SelectSingleNode("err").Attributes.GetNamedItem("code").InnerText, CultureInfo.CurrentCulture);
                _errorMessage = _RESTXMLReturn.DocumentElement.SelectSingleNode("err").Attributes.GetNamedItem("msg").InnerText;
            }
            catch
            {
                throw;
            }
        }

        public override string ToString()
        {
            // For example, status "fail", code 5 and message "x" give: Execution failed. Error
            // 'fail' code 5 (x).
            return "Execution failed. Error '" + _errorStatus + "' code " + _errorCode.ToString() + " (" + _errorMessage + ")";
        }

        /// <summary>
        /// Returns the service message, or the message given to a string constructor.
        /// </summary>
        public override string Message
        {
            get
            {
                return _errorMessage;
            }
        }

        // Add any information we want to the exception
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Save the current field
            if (info == null)
            {
                throw new System.ArgumentNullException("info");
            }

            // These three keys are the contract with the protected deserializing constructor
            // above.
            info.AddValue("AltStatus", _errorStatus);
            info.AddValue("AltCode", _errorCode);
            info.AddValue("AltMessage", _errorMessage);
        }
    }
}
