/*
 * Parses the start XML given to LoadInitData and reads from it the start URL, the variables to
 * post and the StateAnalyzer node. LoadInitData must run first, since the other getters query the
 * loaded document.
 */
using System.Xml;

namespace Evsanor.IIEditor.Framework.Browser
{
	/// <summary>
	/// Reads the start data of a BrowserItem from its properties bag.
	/// </summary>
	internal class StateLoader
	{
		private BrowserItem mBrowserItem;
		private XmlDocument mXmlDoc = new XmlDocument();

		public StateLoader(BrowserItem pItem)
		{
			mBrowserItem = pItem;
		}

		public string getURL()
		{
			XmlNode node = mXmlDoc.SelectSingleNode("//Start/URL");
			return node.InnerText;
		}

		public string getStateAnalyzerCLSID()
		{
			return "";
		}

		/// <summary>
		/// Builds name=value pairs, joined by '&amp;', from the start variables.
		/// </summary>
		public string getPostData()
		{
			// Each Variable must carry name and value attributes; two variables a=1 and b=2 give
			// a=1&b=2, with no encoding applied.
			XmlNodeList nodes = mXmlDoc.SelectNodes("//Start/Variable");
			string postData = "";
			string value;

			foreach (XmlNode node in nodes)
			{
				if (postData != "")
					postData += "&";

				postData += node.Attributes["name"].Value;
				postData += "=";
				value = node.Attributes["value"].Value;
				value = mBrowserItem.ReplaceVariable(value);
				postData += value;
			}

			return postData;
		}

		public void LoadInitData(string lpszData)
		{
			mXmlDoc.XmlResolver = null;
			mXmlDoc.LoadXml(lpszData);
		}

		public XmlNode GetAnalyser()
		{
			return mXmlDoc.SelectSingleNode("//StateAnalyzer");
		}
	}
}
