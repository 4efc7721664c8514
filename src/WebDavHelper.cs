/*
 * Lists the direct subfolders of a folder URI: GetFolders loads credentials from the row, sends a
 * SEARCH for folders under the URI sorted by display name, and turns the XML reply into a DataView
 * with string columns folderName, uri and hasSubs.
 */
using System;
using System.Data;
using System.Xml;

namespace ExchangeSDK.Tools.ExchangeTreeView
{
	internal sealed class WebDavHelper : WebDavAccessor
	{
		internal enum FolderColumnNames{folderName, uri, hasSubs}; 

		/// <summary>
		/// Constructor.
		/// </summary>
		internal WebDavHelper() 
		{

		}

		public DataView GetFolders(string uri, DataRow dataRow)
		{
			SetCredentials(dataRow);

			// xml formatted message body for the WebDav search request
			string body = "<?xml version=\"1.0\"?>";
			body += "<a:searchrequest xmlns:a=\"DAV:\">";
			// SHALLOW TRAVERSAL of "" returns only immediate children of uri, not the whole
			// subtree.
			body += "<sql> SELECT  \"DAV:displayname\",\"DAV:isfolder\", \"DAV:hassubs\"";
			body += " FROM Scope('SHALLOW TRAVERSAL OF \"\"')";
			body += " Where \"DAV:isfolder\" = true ";
			body += " ORDER BY \"DAV:displayname\" ASC";
			body += "</>";
			body += "</>";

			string response = "";
			try
			{
				// With no credentials Search returns an empty string, on which LoadXml throws.
				response = Search(uri, body);
				DataView dtResults = MakeDataViewFromXML(response);
				return dtResults;
			}
			catch( Exception e )
			{
				throw e;
			}
		}

		private DataView MakeDataViewFromXML(string xmlData)
		{
			try
			{
				// Create an XML DataDocument -  an XML version of a DataSet
                XmlDataDocument theDataSet = new XmlDataDocument();
                theDataSet.XmlResolver = null;
				theDataSet.LoadXml( xmlData );

				// Get the 3 columns were interested in
				XmlNodeList nodeHref = theDataSet.GetElementsByTagName("a:href");
				XmlNodeList nodeDisplayName = theDataSet.GetElementsByTagName("a:displayname");
				XmlNodeList nodeHasSubs = theDataSet.GetElementsByTagName("a:hassubs");

				DataTable dt = new DataTable();
				dt.Columns.Add( new DataColumn(WebDavHelper.FolderColumnNames.folderName.ToString(), typeof(string)) );
				dt.Columns.Add( new DataColumn(WebDavHelper.FolderColumnNames.uri.ToString(), typeof(string)) );
                dt.Columns.Add(new DataColumn(WebDavHelper.FolderColumnNames.hasSubs.ToString(), typeof(string)));
				
				// The three lists are paired by position and row count follows the href count;
				// Item(i) returns null past a shorter list's end, making InnerText throw.
				for ( int i=0; i < nodeHref.Count; i++ )
				{
					DataRow dr = dt.NewRow();

					XmlNode nodeDN = nodeDisplayName.Item(i);
					dr[0] = nodeDN.InnerText;

					XmlNode nodeH = nodeHref.Item(i);
					dr[1] = nodeH.InnerText;

					XmlNode nodeHS = nodeHasSubs.Item(i);
					dr[2] = nodeHS.InnerText;

					dt.Rows.Add(dr);
				}

				DataView dv = new DataView( dt );
				return dv;
        }
			catch(Exception e)
			{
				throw e;
			}
		}
	}
}
