/*
 * Holds the request, response and stream of one HTTP exchange and tears them down on Close. Close
 * aborts the request, closes the response, logs any failure and then always runs the base close.
 * GetQueryMap turns a request into a Hashtable of parameters, read from the body for POST and from
 * the URL query otherwise. It also adds the full query URL and the last path segment under fixed
 * keys.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.IO;

namespace ZentaVio.IO
{
    #region DJHttpWeb
    public class DJHttpWeb : DJHttpBase
    {
        #region Properties
        public Stream Stream { get; set; }
        public HttpWebRequest Request { get; set; }
        public HttpWebResponse Response { get; set; } 
        #endregion

        #region Close
        public override void Close()
        {
            try
            {
                if (Request != null)
                {
                    Request.Abort();
                }
                if (Response != null)
                {
                    Response.Close();
                }
            }
            catch(Exception exception)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("DJHttpWeb::Close Error");

                FenroDex.LogException(sb, exception, 10);
            }

            base.Close();
        } 
        #endregion

        #region  GetQueryMap
        public static Hashtable GetQueryMap(HttpWebRequest request)
        {
            Hashtable queryMap = new Hashtable();

            // Only an exact uppercase POST reads the body; every other method uses the URL query.
            if (request.Method == "POST")
            {
                Int64 contentLength = request.ContentLength;

                // A zero or unset ContentLength is given a 65535-byte buffer. The loop stops when Read
                // returns 0, or when the buffer is full and Read is asked for 0 bytes.
                contentLength = contentLength <= 0 ? 65535 : contentLength;

                Byte[] buffer = new Byte[contentLength];

                Int32 readSize;
                // offset counts the bytes read so far, so each Read fills the space left after the
                // previous one.
                Int32 offset = 0;
                do
                {
                    readSize = request.GetRequestStream().Read(buffer, offset, buffer.Length - offset);

                    offset += readSize;
                } while (readSize > 0);

                // Decodes only the bytes actually read, leaving any unused tail of the buffer out.
                String urlQuery = DJConstant.ENCODING.GetString(buffer, 0, offset);

                queryMap = FenroDex.GetUrlParameter(urlQuery);
                queryMap["query_url"] = request.RequestUri.OriginalString + "&" + urlQuery;
            }
            else
            {
                Uri uri = request.RequestUri;

                queryMap = FenroDex.GetUrlParameter(uri.Query);

                queryMap["query_url"] = request.RequestUri.OriginalString;
            }

            if (request.RequestUri.Segments != null && request.RequestUri.Segments.Length > 0)
            {
                // The segments of /api/poll are /, api/ and poll, so the last one, poll, is passed
                // to FenroDex.GetDataValue with an empty default.
                queryMap["query_action"] = FenroDex.GetDataValue(request.RequestUri.Segments[request.RequestUri.Segments.Length - 1], string.Empty, 0);
            }

            return queryMap;
        } 
        #endregion
    }
    #endregion
}
