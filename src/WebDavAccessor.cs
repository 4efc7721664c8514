/*
 * Sends WebDAV requests to an Exchange server over HTTP with NTLM credentials. SetCredentials must
 * run first; each public verb method then builds a body or destination and hands it to Action,
 * which sets verb-specific headers, writes the body, reads the whole reply as a string and
 * rethrows any failure. Each Action call leaves its outcome in CoreResponse, CoreDescription and
 * ExchangeVersion, so these fields describe only the latest call on the instance.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.IO;
using System.Data;

namespace ExchangeSDK.Tools.ExchangeTreeView
{
	internal class WebDavAccessor
	{
		#region WEB DAV RESPONSE CODES
		/// <summary>
		/// Codes are strings to compare with CoreResponse; on an HTTP error Action stores the
		/// numeric form, such as "404".
		/// </summary>
		public const string WEBDAV_STATUS_OK = "200";
		public const string WEBDAV_ERROR_UNAUTHORIZED = "401";
		public const string WEBDAV_ERROR_FORBIDDEN = "403";
		public const string WEBDAV_ERROR_NOT_FOUND = "404";
		public const string WEBDAV_ERROR_METHOD_NOT_ALLOWED = "405";
		public const string WEBDAV_ERROR_CONFLICT = "409";
		public const string WEBDAV_ERROR_PRE_CONDITION_FAILED = "412";
		public const string WEBDAV_ERROR_INTERNAL_SERVER_ERROR = "500";
		public const string WEBDAV_ERROR_NOT_IMPLEMENTED = "501";
		public const string WEBDAV_ERROR_BAD_GATEWAY = "502";
		public const string WEBDAV_ERROR_SERVICE_UNAVAILABLE = "503";
		public const string WEBDAV_ERROR_FAILED_UNKNOWN = "999";

		/// <summary>
		/// Equals the name HttpStatusCode.Created gives from ToString, which is how Action records
		/// a success (201 becomes "Created", 200 becomes "OK").
		/// </summary>
		public const string WEBDAV_STATUS_CREATED = "Created";
		public const string WEBDAV_TRUE = "1";
		public const string WEBDAV_FALSE = "0";
        #endregion

        /// <summary>
        /// Shares "999" with WEBDAV_ERROR_FAILED_UNKNOWN, so CoreResponse cannot tell missing
        /// credentials apart from a failure with no HTTP response.
        /// </summary>
        public const string WEBDAVACCESSOR_ERROR_MISSING_CREDENTIALS = "999";

		public string ExchangeVersion;
		public string CoreResponse;
		public string CoreDescription;

		private string m_username;
		private string m_password;
		private string m_domain;

		public WebDavAccessor()
		{
			
		}

		/// <summary>
		/// A DBNull cell becomes an empty string through ToString, so after this call no credential
		/// field is null and the missing-credentials check never fires; an unknown column name
		/// throws ArgumentException.
		/// </summary>
		public void SetCredentials( DataRow dataRow )
		{
            this.m_username = dataRow[ConnectDataClass.ColumnNames.username.ToString()].ToString();
            this.m_password = dataRow[ConnectDataClass.ColumnNames.password.ToString()].ToString();
            this.m_domain = dataRow[ConnectDataClass.ColumnNames.domain.ToString()].ToString();
		}
		#region API  METHODS
		/// <summary>
		/// Rename an item
		/// </summary>
		public string Rename(string Uri, string NewUri)
		{
			// Action sends RENAME as a MOVE with NewUri in the Destination header and an
			// Allow-Rename header.
			string methodToUse = "RENAME";

			try
			{
				return Action(Uri, methodToUse,NewUri);
			}
			catch(Exception e)
			{
				throw e;
			}
		}
				/// <summary>
		/// Delete an item
		/// </summary>
		public string DeleteItem(string Uri)
		{
			string methodToUse = "DELETE";
			string Body = "";
			try
			{
				return Action(Uri, methodToUse, Body);
			}
			catch(Exception e)
			{
				throw e;
			}
		}


		/// <summary>
		/// Search over the mailbox as represented as a Uri...specify where you
		/// want to search along with the Body
		/// </summary>
		public string Search(string Uri, string Body)
		{
			// SEARCH falls to Action's default case, which adds translate f, Overwrite f and a
			// text/xml content type.
			string methodToUse = "SEARCH";
			try
			{
				return Action(Uri, methodToUse, Body);
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Get the specific into about an item.  Based on the Uri that you specify,
		/// you'll need to know where to find the property in the xml
		/// </summary>
		public string GetProperty(string Uri, string PropertyName)
		{
			string methodToUse = "PROPFIND";

			// Asks for one DAV: property; PropertyName "displayname" yields <a:displayname/>. The
			// name is inserted unescaped, so it must be a valid XML name, and depth 0 limits the
			// reply to the resource itself.
			string Body = "<?xml version=\"1.0\"?>";
			Body += "<a:propfind xmlns:a=\"DAV:\">";
			Body += "<a:prop>";
			Body +=	"<a:" + PropertyName + "/>";
			Body += "</a:prop>";
			Body += "</a:propfind>";

			try
			{
				return Action(Uri, methodToUse, Body);
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Get the specific into about an item.  Based on the Uri that you specify,
		/// you'll need to know where to find the property in the xml
		/// </summary>
		public string GetProperty(string Uri, string PropertyName, string NameSpace)
		{
			string methodToUse = "PROPFIND";
			// Same request, with the property bound to prefix c in the namespace passed in.
			string Body = "<?xml version=\"1.0\"?>";
			Body += "<a:propfind xmlns:a=\"DAV:\" xmlns:c=\"";
			Body += NameSpace;
			Body += "\">";
			Body += "<a:prop>";
			Body +=	"<c:" + PropertyName + "/>";
			Body += "</a:prop>";
			Body += "</a:propfind>";

			try
			{
				return Action(Uri, methodToUse, Body);
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		public string CreateFolder(string Uri, string Body)
		{
			string methodToUse = "MKCOL";

			try
			{
				return Action(Uri, methodToUse, Body );
			}
			catch(Exception e)
			{
				throw e;
			}
		}
        
		public string CopyFolder(string sourceUri, string destinationUri )
		{
			string methodToUse = "COPY";

			try
			{
				// The destination travels in the body argument; Action moves it to the Destination
				// header and sends Overwrite F, under which WebDAV refuses to replace an existing
				// target (412).
				return Action(sourceUri, methodToUse, destinationUri );	
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		public string MoveFolder(string sourceUri, string destinationUri)
		{
			string methodToUse = "MOVE";
			
			try
			{
				return Action(sourceUri, methodToUse, destinationUri );	
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		
		public string PutProperty(string Uri, string NameSpace, string PropertyName, string PropertyValue)
		{
			string methodToUse = "PROPPATCH";
			// Sets one property under prefix b; PropertyValue is placed as raw element text, so it
			// must already be XML-escaped.
			string Body = "<?xml version=\"1.0\"?>";
			Body += "<a:propertyupdate xmlns:a=\"DAV:\" ";
			Body += "xmlns:b=\"";
			Body += NameSpace;
			Body += "\">";
			Body += "<a:set>";
			Body += "<a:prop>";
			Body += "<b:";
			Body += PropertyName;
			Body += ">";
			Body += PropertyValue;
			Body += "</b:";
			Body += PropertyName;
			Body += ">";
			Body += "</a:prop>";
			Body += "</a:set>";
			Body += "</a:propertyupdate>";
			try
			{
				return Action(Uri, methodToUse, Body);
			}
			catch(Exception e)
			{
				throw e;
			}
		}


		#endregion

		#region CORE WEBDAV CODE
		/// <summary>
		/// Steps: reset CoreResponse to "999", return "" if credentials were never set, register
		/// NTLM credentials for this URI, set headers per verb, write the UTF-8 body, then read the
		/// reply. Failures are rethrown after the status fields are updated.
		/// </summary>
		private string Action(string uri, string method, string body)
		{

			Trace.WriteLine("Entering Action with Method: " + method + " URI: " + uri);
			// Initialize variables
			CoreResponse = WEBDAVACCESSOR_ERROR_MISSING_CREDENTIALS;
			HttpWebResponse theHttpWebResponse = null;
			HttpWebRequest theHttpWebRequest = null;
			
			string responseData = "";
			byte[] requestData = null;
			CredentialCache theCredentials = new CredentialCache();

            // Checked before any network activity; callers detect it by CoreResponse "999" and an
            // empty return.
            if (this.m_username == null || this.m_password == null || this.m_domain == null)
            {
                CoreResponse = WEBDAVACCESSOR_ERROR_MISSING_CREDENTIALS;
                return "";

            }
            theCredentials.Add(new System.Uri(uri),
                                "NTLM",
                                new NetworkCredential(this.m_username,
                                                      this.m_password,
                                                      this.m_domain));
            theHttpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            theHttpWebRequest.Credentials = theCredentials;

            try
            {

                // Set all the dynamic parts of the request... i.e. the Verb and body of the message
                switch (method)
                {
                    // For COPY, MOVE and RENAME the body holds the destination URI; it moves to
                    // the Destination header and is cleared so no payload is sent.
                    case "COPY":
                        theHttpWebRequest.Method = "COPY";
                        theHttpWebRequest.Headers.Add("Overwrite", "F");
                        theHttpWebRequest.Headers.Add("Destination", body);
                        theHttpWebRequest.ContentType = "text/xml";
                        body = "";
                        break;
                    case "MOVE":
                        theHttpWebRequest.Method = "MOVE";
                        theHttpWebRequest.Headers.Add("Overwrite", "F");
                        theHttpWebRequest.Headers.Add("Destination", body);
                        theHttpWebRequest.ContentType = "text/xml";
                        body = "";
                        break;
                    case "RENAME":
                        // A rename is sent as a MOVE, with one Overwrite header.
                        theHttpWebRequest.Method = "MOVE";
                        theHttpWebRequest.Headers.Add("Overwrite", "F");
                        theHttpWebRequest.Headers.Add("Destination", body);
                        theHttpWebRequest.Headers.Add("Allow-Rename", "t");
                        theHttpWebRequest.Headers.Set("Overwrite", "f");
                        body = "";
                        break;
                    case "PROPFIND":
                        theHttpWebRequest.Method = "PROPFIND";
                        theHttpWebRequest.Headers.Add("depth", "0");
                        theHttpWebRequest.Headers.Add("translate", "f");
                        theHttpWebRequest.ContentType = "text/xml";
                        break;
                    case "DELETE":
                        theHttpWebRequest.Method = "DELETE";
                        break;
                    // SEARCH, MKCOL and PROPPATCH land here with their verb unchanged.
                    default:
                        theHttpWebRequest.Method = method;
                        theHttpWebRequest.Headers.Add("translate", "f");
                        theHttpWebRequest.ContentType = "text/xml";
                        theHttpWebRequest.Headers.Add("Overwrite", "f");
                        break;
                }
                requestData = System.Text.Encoding.UTF8.GetBytes(body);

                theHttpWebRequest.ContentLength = requestData.Length;
                // ContentLength has to be set before GetRequestStream; an empty body still writes
                // a zero-length stream.
                Stream newStream = theHttpWebRequest.GetRequestStream();
                //write the whole request out the stream
                newStream.Write(requestData, 0, requestData.Length);
                newStream.Close();

            }
            catch (Exception e)
            {
                // Failures here, such as an unreachable host, leave CoreResponse at "999".
                Trace.WriteLine("Exiting Action with an EXCEPTION when handling stream: " + e.Message);
                throw e;
            }

            try
            {


                // GetResponse throws WebException on error statuses, so only non-error replies
                // reach the lines below.
                theHttpWebResponse = (HttpWebResponse)theHttpWebRequest.GetResponse();
                
                try
                {
                    // Headers.Get returns null when the header is absent, so ExchangeVersion can
                    // end up null, not "".
                    ExchangeVersion = theHttpWebResponse.Headers.Get("MS-WebStorage");
                }
                catch
                {
                    ExchangeVersion = "";
                }
                
                Stream responseStream = theHttpWebResponse.GetResponseStream();
                CoreResponse = theHttpWebResponse.StatusCode.ToString();
                CoreDescription = theHttpWebResponse.StatusDescription;
                //encode and retrieve the data from the response
                Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                StreamReader streamReader = new StreamReader(responseStream, enc);
                responseData = streamReader.ReadToEnd();
                // Closing the response frees its connection for the next request.
                theHttpWebResponse.Close();

                // A successful reply whose body reports this status for some resource gets
                // CoreResponse "412", while responseData is still returned.
                if ((responseData.IndexOf("412 Precondition Failed") > 0))
                {
                    CoreResponse = WEBDAV_ERROR_PRE_CONDITION_FAILED;
                }

            }
            catch (Exception e)
            {
                // GetResponse throws on error statuses before it assigns the response, so in
                // practice the else branch runs, and the code is taken from the exception.
                if (theHttpWebResponse != null)
                {
                    CoreResponse = theHttpWebResponse.StatusCode.ToString();
                    CoreDescription = theHttpWebResponse.StatusDescription;
                }
                else
                {
                    CoreDescription = e.Message;
                    // The status number of the failed response, such as "404" or "405"; a failure
                    // with no response keeps the "999" set at the start. The response is closed to
                    // free its connection.
                    WebException webException = e as WebException;
                    if (webException != null && webException.Response is HttpWebResponse)
                    {
                        CoreResponse = ((int)((HttpWebResponse)webException.Response).StatusCode).ToString();
                        webException.Response.Close();
                    }
                }

                // Rethrown after the status fields are set, so callers catch it and then read
                // CoreResponse and CoreDescription.
                throw e;

            }

            return responseData;
        }

		/// <summary>
		/// Throws if the server cannot be reached or it rejects the credentials within 15 seconds.
		/// </summary>
		public void ConnectTest(string uri)
		{
			HttpWebRequest theHttpWebRequest = null;
   			try
			{
				CredentialCache theCredentials = new CredentialCache();

                // Unlike Action's callers, ConnectTest callers see no exception here: it returns
                // with CoreResponse "999", and a success leaves CoreResponse unchanged.
                if (this.m_username == null || this.m_password == null || this.m_domain == null)
                {
                    CoreResponse = WEBDAVACCESSOR_ERROR_MISSING_CREDENTIALS;
                    return;
                }
                theCredentials.Add(new System.Uri(uri),
                    "NTLM",
                    new NetworkCredential(this.m_username,
                    this.m_password,
                    this.m_domain));
                theHttpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
                theHttpWebRequest.Credentials = theCredentials; 
                // 15000 ms; a timeout, a 401 or other error status all surface as WebException and
                // are rethrown.
                theHttpWebRequest.Timeout = 15000;
                theHttpWebRequest.GetResponse().Close();

            }
            catch (Exception e)
            {
                throw e;
            }
        }
		#endregion
	}
}
