/*
 * Wraps a WebRequest for a single GET or POST call, optionally sending a UTF-8 form-encoded body
 * and extra headers, and reads the reply as text. The constructors chain down to the Uri overload
 * that creates the request. The method overload checks the verb, and the data overloads write and
 * close the body during construction. Reading Response then sends the request, records Status and
 * returns the body.
 */
using Aras.Tools.TallaRia.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Aras.Tools.TallaRia.Helpers
{
#pragma warning disable CA1001 // Types that own disposable fields should be disposable
    internal class PerformWebRequest
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
    {
        private readonly WebRequest _request;
        /// <summary>
        /// Holds the request body stream during construction and later the response stream; each is
        /// closed once used.
        /// </summary>
        private Stream _dataStream;

        internal string Status { get; private set; }

        #region Constructor

        internal PerformWebRequest(string requestUri)
            : this(new Uri(requestUri))
        {
        }

        internal PerformWebRequest(string requestUri, string method)
            : this(new Uri(requestUri), method)
        {
        }

        internal PerformWebRequest(string requestUri, string method, string data)
            : this(new Uri(requestUri), method, data)
        {
        }

        internal PerformWebRequest(Uri requestUri)
        {
            _request = WebRequest.Create(requestUri);
        }

        internal PerformWebRequest(string requestUri, string method, string data, IDictionary<string, string> headers)
            : this(new Uri(requestUri), method, data, headers)
        {
        }

        internal PerformWebRequest(Uri requestUri, string method)
            : this(requestUri)
        {
            // Only exact uppercase "GET" or "POST" are accepted; any other verb, lowercase
            // included, or null throws TaskException.
            if (method != null && ((method.Equals("GET", StringComparison.Ordinal)) || (method.Equals("POST", StringComparison.Ordinal))))
            {
                _request.Method = method;
            }
            else
            {
                throw new TaskException("Invalid Method Type");
            }
        }

        internal PerformWebRequest(Uri requestUri, string method, string data)
            : this(requestUri, method)
        {
            var byteArray = Encoding.UTF8.GetBytes(data);

            _request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength is set to the byte count, not the character count, so multi-byte UTF-8
            // text is sized by its encoded length.
            _request.ContentLength = byteArray.Length;
            _dataStream = _request.GetRequestStream();
            _dataStream.Write(byteArray, 0, byteArray.Length);
            _dataStream.Close();
        }

        internal PerformWebRequest(Uri requestUri, string method, string data, IDictionary<string, string> headers)
            : this(requestUri, method)
        {
            var byteArray = Encoding.UTF8.GetBytes(data);

            _request.ContentType = "application/x-www-form-urlencoded";
            _request.ContentLength = byteArray.Length;
            // Headers are added before the request stream is opened, since HttpWebRequest rejects
            // header changes once writing has started; a null dictionary adds none.
            if (headers != null)
            {
                foreach (var header in headers)
                {
                    _request.Headers.Add(header.Key, header.Value);
                }
            }

            _dataStream = _request.GetRequestStream();
            _dataStream.Write(byteArray, 0, byteArray.Length);
            _dataStream.Close();
        }
        #endregion

        #region Methods

        internal string Response
        {
            get
            {
                // Each read of this property calls GetResponse again. The cast assumes an HTTP
                // response, and for error statuses GetResponse throws WebException before Status
                // is set.
                var response = _request.GetResponse();
                Status = ((HttpWebResponse)response).StatusDescription;
                _dataStream = response.GetResponseStream();

                if (_dataStream != null)
                {
                    var reader = new StreamReader(_dataStream);
                    var responseFromServer = reader.ReadToEnd();

                    reader.Close();
                    _dataStream.Close();
                    response.Close();

                    return responseFromServer;
                }

                // Null is returned only when the response gives no stream.
                return null;
            }
        }

        #endregion
    }
}
