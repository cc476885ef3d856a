/*
 * Sends HTTP requests through HttpWebRequest and returns either the body text or the raw response.
 * Request methods, content types, encodings and separators come from Module lookups by number.
 * PostRequest and FetchText read and close the response stream themselves. OpenResponse and
 * PostForm hand the response to the caller, who can pass it to ReadResponseText.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;

public class HttpHelper
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string PostRequest(string url, string data, ref bool success)
    {
        string result;
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = Module.dn<string>(-497332939);
            request.ContentType = Module.dq<string>(-1597674307);
            byte[] bytes = new UTF8Encoding().GetBytes(data);
            // ContentLength is the UTF-8 byte count, not the character count, so a character like
            // "é" counts as 2.
            request.ContentLength = bytes.Length;
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(bytes, 0, bytes.Length);
            }
            Stream responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
            StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding(Module.dp<string>(248664425)));
            string text = reader.ReadToEnd();
            reader.Close();
            responseStream.Close();
            result = text;
        }
        catch (Exception ex)
        {
            // Any exception sets success to false and returns its message in place of the body. A
            // successful call never sets success, so it only reports failure if the caller set it
            // to true first.
            success = false;
            result = ex.Message;
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string FetchText(string url, string query)
    {
        // The separator is added only when query is not "". A null query is not equal to "", so
        // the separator is still appended, and the concatenation treats the null as empty.
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url + (query == "" ? "" : Module.dm<string>(-911881007)) + query);
        request.Method = Module.dq<string>(-1572599417);
        request.ContentType = Module.dp<string>(1094060740);
        // Unlike PostRequest, nothing is caught here, so network and HTTP errors reach the caller.
        Stream responseStream = ((HttpWebResponse)request.GetResponse()).GetResponseStream();
        StreamReader reader = new StreamReader(responseStream, Encoding.GetEncoding(Module.dp<string>(248664425)));
        string text = reader.ReadToEnd();
        reader.Close();
        responseStream.Close();
        return text;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static HttpWebResponse OpenResponse(string url)
    {
        HttpWebRequest request;
        if (url.StartsWith(Module.dn<string>(-1632708562), StringComparison.OrdinalIgnoreCase))
        {
            // This assigns the process-wide callback, so it affects every later request, not just
            // this one. The callback accepts a certificate only when there are no SSL policy
            // errors.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            request = WebRequest.Create(url) as HttpWebRequest;
            request.ProtocolVersion = HttpVersion.Version10;
        }
        else
        {
            request = WebRequest.Create(url) as HttpWebRequest;
        }
        request.Method = Module.dl<string>(-25425337);
        return request.GetResponse() as HttpWebResponse;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static HttpWebResponse PostForm(string url, IDictionary<string, string> parameters)
    {
        HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
        request.Method = Module.dl<string>(-1015634121);
        request.ContentType = Module.dm<string>(1387185533);
        // With null or empty parameters, no body is written.
        if (parameters != null && parameters.Count != 0)
        {
            StringBuilder buffer = new StringBuilder();
            int index = 0;
            foreach (string key in parameters.Keys)
            {
                // index is only incremented in the else branch, so the first pair uses one format
                // and every later pair uses the other. For keys a, b, c, a gets the first format
                // and b and c get the second.
                if (index > 0)
                {
                    buffer.AppendFormat(Module.dl<string>(393763325), WebUtility.UrlEncode(key), WebUtility.UrlEncode(parameters[key]));
                }
                else
                {
                    buffer.AppendFormat(Module.dl<string>(-1216087680), WebUtility.UrlEncode(key), WebUtility.UrlEncode(parameters[key]));
                    index++;
                }
            }
            // Keys and values are URL-encoded above (UTF-8, percent escapes), so the body is plain
            // ASCII.
            byte[] bytes = Encoding.ASCII.GetBytes(buffer.ToString());
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(bytes, 0, bytes.Length);
            }
        }
        request.Headers.GetValues(Module.dp<string>(-1315007158));
        return request.GetResponse() as HttpWebResponse;
    }

    /// <summary>
    /// Disposes the response stream but not the response, and decodes the body as UTF-8 whatever
    /// charset the response declares.
    /// </summary>
    public static string ReadResponseText(HttpWebResponse response)
    {
        using (Stream responseStream = response.GetResponseStream())
        {
            return new StreamReader(responseStream, Encoding.UTF8).ReadToEnd();
        }
    }

    private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == SslPolicyErrors.None;
    }
}
