/*
 * Sends query, upload and delete requests for DLL files to an HTTP file service, with the host and
 * disk fixed per instance. All three methods share one static semaphore that admits 64 requests at
 * a time across every instance. Each method waits up to 30 seconds for a slot and, if none frees
 * up, reports failure instead of throwing. A slot is released in finally only if it was taken, so
 * exceptions that escape still free it. Service answers are read from a Status response header,
 * and an HttpRequestException is logged and turned into a failure result.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;

namespace BrideVo.Common.HttpHelper
{
    /// <summary>
    /// Client for the PeltaRen file service. It can query, upload and delete a DLL, with one file
    /// per app id, user id and file name.
    /// </summary>
    public class PeltaRenHttpClient
    {
        /// <summary>
        /// One HttpClient per instance, reused for all of that instance's requests.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly String Host;
        /// <summary>
        /// The constructor always replaces this initial value with _disk, and the constructor is
        /// the only way to create an instance.
        /// </summary>
        private readonly int disk = 19;
        public PeltaRenHttpClient(String _host, int _disk)
        {
            _httpClient = new HttpClient();
            this.Host = _host;
            this.disk = _disk;
        }

        /// <summary>
        /// ex is set on a semaphore timeout and on an HttpRequestException. A non-200 Status leaves
        /// it null.
        /// </summary>
        public struct QueryResponse
        {
            public bool IsSuccessed;
            public String Finfo;
            public Exception ex;
        }

        //創建一個全局的信號量對象
        static SemaphoreSlim semaphore = new SemaphoreSlim(64);

        /// <summary>
        /// Returns IsSuccessed true, together with the FInfo header value, only when the Status
        /// header parses to 200.
        /// </summary>
        public async Task<QueryResponse> QueryFinfo(String AppID, String UserID, String FileName)
        {
            bool acquired = false;
            try
            {
                //等待信號量可用
                acquired = await semaphore.WaitAsync(new TimeSpan(0, 0, 30));
                if (!acquired)
                {
                    return new QueryResponse { IsSuccessed = false, Finfo = string.Empty, ex = new TimeoutException("Semaphore wait timed out.") };
                }

                // The file name is URL encoded; the other arguments are inserted as is.
                String requestUri = String.Format("http://{0}/PeltaRen/PrivoZo/fileinfo.aspx?aid={1}&uid={2}&disk={3}&filename={4}", Host, AppID, UserID, disk, Uri.EscapeDataString(FileName ?? String.Empty));

                try
                {
                    var result = await _httpClient.GetAsync(requestUri);

                    // Success is judged by the Status header, not by the HTTP status code. A
                    // missing or non-numeric header throws, and that exception is not caught here.
                    int status = Int32.Parse(result.Headers.GetValues("Status").FirstOrDefault());
                    if (status != 200)
                    {
                        return new QueryResponse { IsSuccessed = false, Finfo = string.Empty };
                    }

                    String StatusDesc = result.Headers.GetValues("FInfo").FirstOrDefault();

                    return new QueryResponse { IsSuccessed = true, Finfo = StatusDesc };
                }
                catch (HttpRequestException ex)
                {
                    GlobalConfig.Logger.Error(ex, $"{AppID} {UserID} {FileName} QueryFinfo Error: {ex.Message}");
                    return new QueryResponse { IsSuccessed = false, Finfo = string.Empty, ex = ex };
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (acquired) semaphore.Release();
            }
        }

        /// <summary>
        /// Returns the Status header value of a successful response, or 500 on a semaphore timeout
        /// or an HttpRequestException.
        /// </summary>
        public async Task<int> PostDLLAsync(String AppID, String UserID, String DLLPath, String FileName, String Finfo)
        {
            bool acquired = false;
            try
            {
                //等待信號量可用
                acquired = await semaphore.WaitAsync(new TimeSpan(0, 0, 30));
                if (!acquired)
                {
                    return (int)HttpStatusCode.InternalServerError;
                }

                #region 參數檢查
                // These checks run after a slot has been taken. The ArgumentExceptions they throw
                // escape to the caller, and finally still releases the slot.
                if (String.IsNullOrEmpty(DLLPath))
                {
                    throw new ArgumentException("'DLLPath' 不可為 Null 或空白。");
                }
                if (!File.Exists(DLLPath))
                {
                    throw new ArgumentException("'DLLPath' 檔案不存在。");
                }

                // The whole file is read into memory and sent as the request body.
                var dllBytes = File.ReadAllBytes(DLLPath);
                if (dllBytes.Length == 0)
                {
                    throw new ArgumentException(string.Format("'{0}' 檔案異常:{1}", "DLLPath", dllBytes.Length));
                }
                #endregion


                // Finfo is URL encoded like the file name, and vercheck is always sent as 0.
                String requestUri = String.Format("http://{0}/PeltaRen/PrivoZo/upload.aspx?aid={1}&uid={2}&disk={3}&filename={4}&Finfo={5}&vercheck=0", Host, AppID, UserID, disk, Uri.EscapeDataString(FileName ?? String.Empty), Uri.EscapeDataString(Finfo ?? String.Empty));


                try
                {
                    var byteArrayContent = new ByteArrayContent(dllBytes); // binary data

                    // The body is the raw DLL bytes; only the Content-Type header names
                    // application/json.
                    var mediaType = "application/json";
                    byteArrayContent.Headers.ContentType =
                        new MediaTypeHeaderValue(mediaType);

                    var response = await _httpClient.PostAsync(requestUri, byteArrayContent);
                    // A non-success HTTP code throws HttpRequestException, which the catch block
                    // below turns into 500.
                    response.EnsureSuccessStatusCode();
                    string result = await response.Content.ReadAsStringAsync();
                    return Int32.Parse(response.Headers.GetValues("Status").FirstOrDefault());
                }
                catch (HttpRequestException ex)
                {
                    GlobalConfig.Logger.Error(ex, $"{AppID} {UserID} {FileName} PostDLLAsync Error: {ex.Message}");
                    return (int)HttpStatusCode.InternalServerError;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (acquired) semaphore.Release();
            }
        }

        /// <summary>
        /// Deletion is requested with a GET, and the return value follows the same rules as
        /// PostDLLAsync.
        /// </summary>
        public async Task<int> DeleteDLLAsync(String AppID, String UserID, String FileName)
        {
            bool acquired = false;
            try
            {
                //等待信號量可用
                acquired = await semaphore.WaitAsync(new TimeSpan(0, 0, 30));
                if (!acquired)
                {
                    return (int)HttpStatusCode.InternalServerError;
                }

                String requestUri = String.Format("http://{0}/PeltaRen/PrivoZo/delete.aspx?aid={1}&uid={2}&disk={3}&filename={4}", Host, AppID, UserID, disk, Uri.EscapeDataString(FileName ?? String.Empty));

                try
                {
                    var response = await _httpClient.GetAsync(requestUri);
                    // A non-success HTTP code lands in the catch block below and yields 500.
                    response.EnsureSuccessStatusCode();
                    string result = await response.Content.ReadAsStringAsync();
                    return Int32.Parse(response.Headers.GetValues("Status").FirstOrDefault());
                }
                catch (HttpRequestException ex)
                {
                    GlobalConfig.Logger.Error(ex, $"{AppID} {UserID} {FileName} DeleteDLLAsync Error: {ex.Message}");
                    return (int)HttpStatusCode.InternalServerError;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                //釋放信號量
                if (acquired) semaphore.Release();
            }

        }
    }
}
