using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.Net;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using System.Threading;
using System.Threading.Tasks;
using EvtaNix.Libs.Shared;
using Xamarin;
using System.Dynamic;


namespace EvtaNix.Libs.Portable
{
    /// <summary>
    /// Static helper over one shared TimedWebClient; only one request can be in flight, because
    /// each new request disposes the client of the previous one.
    /// </summary>
    public static class WebServerManager
    {

        #region API errors

        public const string WS_ServerError_BadRequest = "400"; // No se intento utilizar GET donde estaba permitido,
                                                               // No hay forma de saber el status de la solicitud
                                                               // Los datos ingresados son incorrectos 

        public const string WS_ServerError_Unauthorized = "401"; // El usuario y la contraseña están erróneas

        public const string WS_ServerError_NotFound = "404"; // El servidor no pudo encontrar el objeto

        public const string WS_ServerError_InternalError = "500"; // Error en el lado del servidor al procesar el 'App Request'.

        #endregion


        #region Fields

        /// <summary>
        /// The client of the current request, or null when none is active. It is replaced by every
        /// request method and nulled by DisposeWebClient.
        /// </summary>
        public static TimedWebClient webClient { get; private set; }

        public static bool Simulate { get; set; }



        /// <summary>
        /// Crea un nuevo objeto de tipo TimedWebClient y destruye cualquier instancia creada antes de dicho objeto.
        /// Esto permite tener disponible "una única instancia" de TimedWebClient.
        /// </summary>
        /// <param name="MillisecondsTimeout">Define el tiempo máximo de una espera activa de TimedWebClient.</param>
        private static TimedWebClient CreateWebClient(int MillisecondsTimeout = 30000)
        {
            // Starting a new request cancels and disposes any request still running, so callers
            // must not overlap requests and expect both to finish.
            DisposeWebClient();

            webClient = new TimedWebClient(MillisecondsTimeout);

            return webClient;
        }

        /// <summary>
        /// Destruye cualquier item creada de TimedWebClient.
        /// Given the client of a finished request, it does nothing once a newer request has replaced it.
        /// </summary>
        private static void DisposeWebClient(TimedWebClient client = null)
        {
            if (webClient != null && (client == null || client == webClient))
            {
                // The timeout timer is stopped first so it cannot act on a client that is being
                // disposed.
                webClient.StopTimeoutTimer();

                if (webClient.IsBusy)
                {
                    webClient.CancelAsync();
                }

                webClient.Dispose();
                webClient = null;
            }
        }

        #endregion


        #region Requests

        /// <summary>
        /// Envía una solicitud HTTP de tipo GET a la url dada y se establecen los headers a la cabecera.
        /// La respuesta será convertida al tipo de Modelo y enviada a responseCallback.
        /// </summary>
        public static void RequestAsync<T>(
            string url,
            KeyValuePair<string, string>[] queryStrings = null,
            WebHeaderCollection header = null,
            IWSResponseCallback responseCallback = null,
            bool isArray = false,
            int timeout = 30000,
            bool stringResponse = false, bool saveRequest = false)
            where T : IWSInfoEntity, new()
        {
            T response;
            var qs = string.Empty;

            if (queryStrings != null)
                qs = "?" + GetQueryString(queryStrings);


            CreateWebClient(timeout);
            webClient.DownloadStringCompleted += (sender, e) =>
            {
                // Read from the client that ran this request; webClient may already be a newer
                // request's.
                var inTimeout = ((TimedWebClient)sender).IsInTimeout;

                DisposeWebClient((TimedWebClient)sender);

                // On error, IsResultError has already called the callback: the token state for a
                // 401, or the error callback otherwise. Only the report is left to send here.
                if (IsResultError<T>(e, responseCallback))
                {
                    try
                    {
                        // Wrapped because a report failure must not escape the event handler.
                        SendInsightReport(e.Error, url, queryStrings, inTimeout, responseCallback);
                    }
                    catch { }

                    return;
                }
                // Empty if reading e.Result throws; the deserialize step then decides what
                // happens.
                var result = GetResult(e);
                if (isArray)
                {
                    // Wraps a bare JSON array in the same {"data": ...} envelope that object
                    // replies use, so one deserializer handles both. For example, [1,2] becomes
                    // {"data":[1,2]}.
                    result = "{\"data\":" + result + "}";
                }

                if (!stringResponse)
                {
                    WSResponseEntity<T> tmpResponse = null;

                    try
                    {
                        // Dates in replies are parsed as day/month/year strings.
                        tmpResponse = JsonConvert.DeserializeObject<WSResponseEntity<T>>(result,
                        new JsonSerializerSettings() { DateFormatString = "dd/MM/yyyy" });
                    }
                    catch (Exception err)
                    {
                        SendInsightReport(err, url, queryStrings, false, responseCallback);

                        if (responseCallback != null)
                            responseCallback.WSErrorCallback<T>(err);

                        return;
                    }

                    // Only the data field is passed on; the envelope is dropped. An empty body
                    // deserializes to no envelope, which counts as no data.
                    response = tmpResponse != null ? tmpResponse.data : default(T);
                    tmpResponse = null;

                    // A reply with no data counts as a failure, even though the HTTP call
                    // succeeded.
                    if (response == null)
                    {
                        var error = new Exception();

                        SendInsightReport(error, url, queryStrings, inTimeout, responseCallback);

                        if (responseCallback != null)
                            responseCallback.WSErrorCallback<T>(error);

                        return;
                    }

                    if (responseCallback != null)
                        responseCallback.WSResponseCallback<T>(response);
                }
                else
                {
                    // With stringResponse the raw text, including any array wrapping, is passed on
                    // without deserializing.
                    if (responseCallback != null)
                        responseCallback.WSStringResponseCallback<T>(result);
                }
            };


            // The query string is appended without URL-encoding, so keys and values must already
            // be encoded.
            var _url = new Uri(url + qs);

            webClient.Encoding = Encoding.UTF8;

            // This is a process-wide setting. It stops requests from waiting for a 100-continue
            // reply before sending the body.
            ServicePointManager.Expect100Continue = false;

            // The caller's collection replaces the client's headers, and the two headers below
            // then overwrite any matching keys in it.
            if (header != null)
                webClient.Headers = header;

            webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
            webClient.Headers["X-Requested-With"] = "XMLHttpRequest";

            try
            {
                webClient.DownloadStringAsync(_url);
            }
            catch (Exception err)
            {
                // If the call fails synchronously, no completed event is raised, so cleanup and
                // the error callback happen here.
                DisposeWebClient();
                SendInsightReport(err, url, queryStrings, false, responseCallback);

                if (responseCallback != null)
                    responseCallback.WSErrorCallback<T>(err);
            }
        }

        /// <summary>
        /// Envía una solicitud HTTP de tipo POST con los valores del formulario a la url dada y se establecen los headers a la cabecera.
        /// La respuesta será convertida al tipo de Modelo y enviada a responseCallback.
        /// </summary>
        public static void SendFormAsync<T>(
            string url,
            NameValueCollection formValues,
            WebHeaderCollection headers,
            IWSResponseCallback responseCallback = null,
            int Timeout = 30000)
            where T : IWSInfoEntity, new()
        {
            T response;

            CreateWebClient(Timeout);
            // Same flow as RequestAsync, but the failure report lists the form fields.
            webClient.UploadValuesCompleted += (sender, e) =>
            {
                var inTimeout = ((TimedWebClient)sender).IsInTimeout;

                DisposeWebClient((TimedWebClient)sender);

                if (IsResultError<T>(e, responseCallback))
                {
                    try
                    {
                        SendInsightReport(e.Error, url, formValues, inTimeout, responseCallback);
                    }
                    catch { }

                    return;
                }

                #region Respuestas correctas

                try
                {
                    // The reply bytes are decoded with the client's UTF-8 encoding.
                    var result = Encoding.UTF8.GetString(e.Result);
                    var tmpResponse = JsonConvert.DeserializeObject<WSResponseEntity<T>>(result,
                    new JsonSerializerSettings { DateFormatString = "dd/MM/yyyy" });

                    response = tmpResponse.data;
                    tmpResponse = null;
                }
                catch (Exception err)
                {
                    SendInsightReport(err, url, formValues, false, responseCallback);

                    if (responseCallback != null)
                        responseCallback.WSErrorCallback<T>(err);

                    return;
                }

                // A reply with no data counts as a failure.
                if (response == null)
                {
                    var error = new Exception("Response = null");

                    SendInsightReport(error, url, formValues, inTimeout, responseCallback);

                    if (responseCallback != null)
                        responseCallback.WSErrorCallback<T>(error);

                    return;
                }

                if (responseCallback != null)
                    responseCallback.WSResponseCallback<T>(response);

                #endregion
            };


            var _url = new Uri(url);
            webClient.Encoding = Encoding.UTF8;

            ServicePointManager.Expect100Continue = false;

            // No content type is set here; UploadValuesAsync sends the values as a URL-encoded
            // form.
            if (headers != null)
                webClient.Headers = headers;


            try
            {
                // If formValues is null, this may throw synchronously; that case is handled by the
                // catch below.
                webClient.UploadValuesAsync(_url, formValues);
            }
            catch (Exception err)
            {
                DisposeWebClient();
                SendInsightReport(err, url, formValues, false, responseCallback);

                if (responseCallback != null)
                    responseCallback.WSErrorCallback<T>(err);
            }
        }

        /// <summary>
        /// Envía una solicitud HTTP de tipo POST a la url dada en formato JSON y se establecen los headers a la cabecera.
        /// La respuesta será convertida al tipo de Modelo y enviada a responseCallback.
        /// </summary>
        public static void RequestPostAsync<T>(
            string url,
            string json,
            WebHeaderCollection header = null,
            IWSResponseCallback responseCallback = null,
            string requestMethod = "POST",
            int timeout = 30000)
            where T : IWSInfoEntity, new()
        {
            T response;
            CreateWebClient(timeout);
            // Same flow as RequestAsync, except that an empty reply body counts as success.
            webClient.UploadStringCompleted += (sender, e) =>
            {
                var inTimeout = ((TimedWebClient)sender).IsInTimeout;

                DisposeWebClient((TimedWebClient)sender);

                if (IsResultError<T>(e, responseCallback))
                {
                    try
                    {
                        SendInsightReport(e.Error, url, inTimeout, responseCallback);
                    }
                    catch { }

                    return;
                }


                #region Respuestas correctas

                var result = GetResult(e);

                // An empty body, or one whose Result could not be read, skips parsing.
                if (!string.IsNullOrEmpty(result))
                {
                    WSResponseEntity<T> tmpResponse = null;

                    try
                    {
                        tmpResponse = JsonConvert.DeserializeObject<WSResponseEntity<T>>(result, new JsonSerializerSettings { DateFormatString = "dd/MM/yyyy" });
                    }
                    catch (Exception err)
                    {
                        SendInsightReport(err, url, false, responseCallback);

                        if (responseCallback != null)
                            responseCallback.WSErrorCallback<T>(err);

                        return;
                    }

                    response = tmpResponse.data;
                    tmpResponse = null;

                    if (response == null)
                    {
                        var error = new Exception("Response = null");

                        SendInsightReport(error, url, inTimeout, responseCallback);

                        if (responseCallback != null)
                            responseCallback.WSErrorCallback<T>(error);

                        return;
                    }

                }
                else
                {
                    // A default T is returned as the success value, so callers must handle a model
                    // with no server data.
                    response = new T();
                }

                if (responseCallback != null)
                    responseCallback.WSResponseCallback<T>(response);

                #endregion
            };


            var _url = new Uri(url);
            webClient.Encoding = Encoding.UTF8;
            ServicePointManager.Expect100Continue = false;

            if (header != null)
                webClient.Headers = header;

            // Setting headers can throw on a caller-supplied collection; that error is ignored and
            // the request is still sent.
            try
            {
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                webClient.Headers["X-Requested-With"] = "XMLHttpRequest";
            }
            catch { }

            try
            {
                // requestMethod allows verbs other than POST, such as PUT, with the same JSON body.
                webClient.UploadStringAsync(_url, requestMethod, json);
            }
            catch (Exception err)
            {
                DisposeWebClient();
                SendInsightReport(err, url, false, responseCallback);

                if (responseCallback != null)
                    responseCallback.WSErrorCallback<T>(err);
            }
        }

        /// <summary>
        /// Envía un arreglo de bytes a la url.
        /// La respuesta será convertida al tipo de Modelo y enviada a responseCallback.
        /// </summary>
        public static void UploadByteArray<T>(
            string url,
            byte[] bytes,
            WebHeaderCollection headers = null,
            IWSResponseCallback responseCallback = null,
            int Timeout = 60000)
            where T : IWSInfoEntity, new()
        {
            T response;
            CreateWebClient(Timeout);
            // This path does not use IsResultError, but it gives the same 401 handling inline.
            webClient.UploadDataCompleted += (sender, e) =>
            {
                var inTimeout = ((TimedWebClient)sender).IsInTimeout;

                DisposeWebClient((TimedWebClient)sender);

                if (e.Error != null)
                {
                    // An expired session is found by "401" appearing in the exception message, not
                    // by the status code. It reaches the success callback, carrying the token
                    // state.
                    if (e.Error.Message.Contains(WS_ServerError_Unauthorized))
                    {
                        response = new T();
                        response.SetTokenState();

                        if (responseCallback != null)
                            responseCallback.WSResponseCallback<T>(response);
                    }
                    else
                    {
                        SendInsightReport(e.Error, url, inTimeout, responseCallback);

                        if (responseCallback != null)
                            responseCallback.WSErrorCallback<T>(e.Error);
                    }

                    return;
                }

                #region Respuestas correctas


                WSResponseEntity<T> tmpResponse = null;
                try
                {
                    // The reply bytes are decoded with the client's UTF-8 encoding.
                    var result = Encoding.UTF8.GetString(e.Result);
                    tmpResponse = JsonConvert.DeserializeObject<WSResponseEntity<T>>(result,
                     new JsonSerializerSettings { DateFormatString = "dd/MM/yyyy" });
                }
                catch (Exception err)
                {
                    SendInsightReport(err, url, false, responseCallback);
                    if (responseCallback != null)
                        responseCallback.WSErrorCallback<T>(err);
                    return;
                }

                response = tmpResponse != null ? tmpResponse.data : default(T);
                tmpResponse = null;

                if (response == null)
                {
                    var error = new Exception("Response = null");

                    SendInsightReport(error, url, inTimeout, responseCallback);

                    if (responseCallback != null)
                        responseCallback.WSErrorCallback<T>(error);

                    return;
                }

                if (responseCallback != null)
                    responseCallback.WSResponseCallback<T>(response);

                #endregion
            };


            var _url = new Uri(url);
            webClient.Encoding = Encoding.UTF8;

            ServicePointManager.Expect100Continue = false;

            // No content type is set, so the bytes go out with whatever the caller's headers
            // specify.
            if (headers != null)
                webClient.Headers = headers;

            try
            {
                webClient.UploadDataAsync(_url, bytes);
            }
            catch (Exception err)
            {
                DisposeWebClient();
                SendInsightReport(err, url, false, responseCallback);

                if (responseCallback != null)
                    responseCallback.WSErrorCallback<T>(err);
            }
        }

        /// <summary>
        /// Actualiza la información del token de seguridad por medio de una solicitud HTTP al url.
        /// El retorno es un WSLogin que será enviado al responseCallback.
        /// </summary>
        public static void UpdateToken<T>(string url, string jsonModel, IWSResponseCallback responseCallback, int Timeout = 30000) where T : IWSInfoEntity
        {
            // Declared outside the handler so it stays null when the body is empty; this then
            // becomes the "Response = null" error below.
            WSLogin response = null;


            CreateWebClient(Timeout);
            webClient.UploadStringCompleted += (sender, e) =>
            {
                var inTimeout = ((TimedWebClient)sender).IsInTimeout;

                DisposeWebClient((TimedWebClient)sender);

                // Token errors, including a 401, go to WSTokenErrorCallback and are not turned
                // into a token state. This keeps a failed refresh from looping back into another
                // refresh.
                if (e.Error != null)
                {
                    SendInsightReport(e.Error, url, inTimeout, responseCallback);

                    if (responseCallback != null)
                        responseCallback.WSTokenErrorCallback<T>(e.Error);

                    return;
                }

                #region Respuestas correctas

                var result = GetResult(e);

                if (!string.IsNullOrEmpty(result))
                {
                    WSResponseEntity<WSLogin> tmpResponse = null;

                    try
                    {
                        tmpResponse = JsonConvert.DeserializeObject<WSResponseEntity<WSLogin>>(result, new JsonSerializerSettings { DateFormatString = "dd/MM/yyyy" });
                    }
                    catch (Exception err)
                    {
                        // Parse and empty-data failures use WSErrorCallback, not the token error
                        // callback.
                        SendInsightReport(err, url, false, responseCallback);
                        if (responseCallback != null)
                            responseCallback.WSErrorCallback<T>(err);
                        return;
                    }

                    response = tmpResponse.data;
                    tmpResponse = null;
                }

                if (response == null)
                {
                    var error = new Exception("Response = null");

                    SendInsightReport(error, url, inTimeout, responseCallback);

                    if (responseCallback != null)
                        responseCallback.WSErrorCallback<T>(error);

                    return;
                }

                // On success the new login data goes to WSTokenUpdateCallback instead of the
                // generic response callback.
                if (responseCallback != null)
                    responseCallback.WSTokenUpdateCallback<T>(response);

                #endregion
            };

            var _url = new Uri(url);
            webClient.Encoding = Encoding.UTF8;

            ServicePointManager.Expect100Continue = false;

            try
            {
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                webClient.Headers["X-Requested-With"] = "XMLHttpRequest";
                webClient.UploadStringAsync(_url, "POST", jsonModel);
            }
            catch (Exception err)
            {
                DisposeWebClient();
                SendInsightReport(err, url, false, responseCallback);

                if (responseCallback != null)
                    responseCallback.WSErrorCallback<T>(err);
            }
        }

        /// <summary>
        /// Envía una solicitud HTTP de tipo GET con headers para obtener un arreglo de bytes de un objeto ubicado en url.
        /// </summary>
        public static void LoadBytesFromUrl<T>(
            string url,
            WebHeaderCollection headers,
            IWSResponseCallback responseCallback,
            int timeout = 60000)
            where T : IWSInfoEntity, new()
        {
            T response;
            CreateWebClient(timeout);
            // Binary download; the 401 handling matches UploadByteArray.
            webClient.DownloadDataCompleted += (sender, e) =>
            {
                var inTimeout = ((TimedWebClient)sender).IsInTimeout;

                DisposeWebClient((TimedWebClient)sender);

                if (e.Error != null)
                {
                    if (e.Error.Message.Contains(WS_ServerError_Unauthorized))
                    {
                        response = new T();
                        response.SetTokenState();

                        if (responseCallback != null)
                            responseCallback.WSResponseCallback<T>(response);
                    }
                    else
                    {
                        SendInsightReport(e.Error, url, inTimeout, responseCallback);

                        if (responseCallback != null)
                            responseCallback.WSErrorCallback<T>(e.Error);
                    }

                    return;
                }

                // Success state is set before the bytes are read, so bytes can be null if reading
                // e.Result fails.
                response = new T();
                response.SetSuccessState();

                var bytes = GetResult(e);

                if (responseCallback != null)
                    responseCallback.WSBytesCallback<T>(response, bytes);

                return;
            };

            try
            {
                var _url = new Uri(url);

                // Assigned without a null check, unlike the other methods.
                webClient.Headers = headers;
                webClient.DownloadDataAsync(_url);
            }
            catch (Exception err)
            {
                DisposeWebClient();
                SendInsightReport(err, url, false, responseCallback);

                if (responseCallback != null)
                    responseCallback.WSErrorCallback<T>(err);
            }
        }

        #endregion


        #region Metodos

        /// <summary>
        /// Devuelve un String con el formato primer key y su value,
        /// luego para cada par de key-value se utiliza el formato "&amp;key=value"
        /// </summary>
        private static string GetQueryString(KeyValuePair<string, string>[] queryStrings)
        {
            // Builds "key=value" pairs joined by "&" with no encoding. For example, {a:1, b:2}
            // gives "a=1&b=2", and an empty array gives "".
            var qs = string.Empty;

            if (queryStrings != null)
            {
                for (int i = 0; i < queryStrings.Length; i++)
                {
                    qs += queryStrings[i].Key;
                    qs += "=" + queryStrings[i].Value;

                    if (i < queryStrings.Length - 1)
                        qs += "&";
                }
            }

            return qs;
        }

        /// <summary>
        /// Collects request details for WSReportError. A query key equal to "url", "timeout" or an
        /// earlier key is left out.
        /// </summary>
        private static void SendInsightReport(Exception e, string url, KeyValuePair<string, string>[] queryStrings, bool timeout, IWSResponseCallback responseCallback)
        {
            var values = new Dictionary<string, string>();

            values.Add("url", url);
            values.Add("timeout", timeout.ToString());

            if (queryStrings != null)
            {
                for (int i = 0; i < queryStrings.Length; i++)
                {
                    values.TryAdd(queryStrings[i].Key, queryStrings[i].Value);
                }
            }

            if (responseCallback != null)
                responseCallback.WSReportError(e, values);
        }

        /// <summary>
        /// Same as above for form fields; a repeated key or a key named "url" or "timeout" is left out.
        /// </summary>
        private static void SendInsightReport(Exception e, string url, NameValueCollection formValues, bool timeout, IWSResponseCallback responseCallback)
        {
            var values = new Dictionary<string, string>();

            values.Add("url", url);
            values.Add("timeout", timeout.ToString());

            if (formValues != null)
            {
                for (int i = 0; i < formValues.Count; i++)
                {
                    values.TryAdd(formValues.GetKey(i), formValues.Get(i));
                }
            }

            if (responseCallback != null)
                responseCallback.WSReportError(e, values);
        }

        /// <summary>
        /// Used where no request values are available, such as a JSON body or bytes; only the url
        /// and the timeout flag are reported.
        /// </summary>
        private static void SendInsightReport(Exception e, string url, bool timeout, IWSResponseCallback responseCallback)
        {
            var values = new Dictionary<string, string>();

            values.Add("url", url);
            values.Add("timeout", timeout.ToString());


            if (responseCallback != null)
                responseCallback.WSReportError(e, values);
        }

        /// <summary>
        /// Este método cancela cualquier operación asincrona establecida y posteriormente utiliza DisposeWebClient().
        /// </summary>
        public static void CancelAsyncRequest()
        {
            // The cancelled request may still raise its completed event. Its handler reads its own
            // client's timeout flag.
            DisposeWebClient();
        }

        /// <summary>
        /// Simula un llamado a servicios web creando un nuevo objeto T dentro de una task que duerme
        /// un hilo 3 segundos e incluye el state de éxito en dicho objeto.
        /// Este objeto creado es enviado a WSSimulatedResponse. Este método permite ver el comportamiento de la
        /// aplicación sin depender de servicios web activos.
        /// </summary>
        public static void SimulateRequest<T>(IWSResponseCallback responseCallback, WSJsonModelBase values = null) where T : IWSInfoEntity, new()
        {
            T response;

            // The continuation is scheduled on the calling thread's synchronization context, so
            // this must be called from a thread that has one, such as the UI thread. Otherwise
            // FromCurrentSynchronizationContext throws.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // A fixed 3000 ms delay imitates network latency.
                    Thread.Sleep(3000);
                }
                catch (Exception e)
                {
                    Insights.Report(e, Insights.Severity.Warning);
                }
            }).ContinueWith((t) =>
            {

                // The continuation runs even if the sleep task failed, so a simulated success is
                // always delivered.
                response = new T();
                response.SetSuccessState();

                if (responseCallback != null)
                    responseCallback.WSSimulatedResponse<T>(response, values);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }


        /// <summary>
        /// Por medio de un bloque Try trata de obtener el Result de e y en caso de lograrse lo devuelve en un String.
        /// </summary>
        private static string GetResult(DownloadStringCompletedEventArgs e)
        {
            // e.Result throws when the operation failed or was cancelled; in that case an empty
            // string is returned.
            var result = string.Empty;

            try
            {
                result = e.Result;

            }
            catch (Exception err)
            {
                Insights.Report(err, Insights.Severity.Warning);
            }

            return result;
        }

        /// <summary>
        /// Por medio de un bloque Try trata de obtener el Result de e y en caso de lograrse lo devuelve en un String.
        /// </summary>
        private static string GetResult(UploadStringCompletedEventArgs e)
        {
            var result = string.Empty;

            try
            {
                result = e.Result;

            }
            catch (Exception err)
            {
                Insights.Report(err, Insights.Severity.Warning);
            }

            return result;
        }

        private static byte[] GetResult(DownloadDataCompletedEventArgs e)
        {
            // Returns null, not an empty array, when the result cannot be read.
            byte[] result = null;

            try
            {
                result = e.Result;
            }
            catch (Exception err)
            {
                Insights.Report(err, Insights.Severity.Warning);
            }

            return result;
        }

        private static bool IsResultError<T>(DownloadStringCompletedEventArgs e, IWSResponseCallback responseCallback) where T : IWSInfoEntity, new()
        {
            // A null event counts as an error, but no callback is invoked for it.
            if (e == null)
                return true;

            return IsResultError<T>(e.Error, responseCallback);
        }

        private static bool IsResultError<T>(UploadValuesCompletedEventArgs e, IWSResponseCallback responseCallback) where T : IWSInfoEntity, new()
        {
            if (e == null)
                return true;

            return IsResultError<T>(e.Error, responseCallback);
        }

        private static bool IsResultError<T>(UploadStringCompletedEventArgs e, IWSResponseCallback responseCallback) where T : IWSInfoEntity, new()
        {
            if (e == null)
                return true;

            return IsResultError<T>(e.Error, responseCallback);
        }

        private static bool IsResultError<T>(Exception e, IWSResponseCallback responseCallback) where T : IWSInfoEntity, new()
        {
            if (e != null)
            {
                // A 401 is reported as a token-state response through the success callback. Any
                // other error goes to the error callback. Either way, the caller stops processing.
                if (e.Message.Contains(WS_ServerError_Unauthorized))
                {
                    T response = new T();
                    response.SetTokenState();

                    if (responseCallback != null)
                        responseCallback.WSResponseCallback<T>(response);
                }
                else
                {
                    if (responseCallback != null)
                        responseCallback.WSErrorCallback<T>(e);
                }

                return true;
            }

            return false;
        }

        #endregion
    }

}
