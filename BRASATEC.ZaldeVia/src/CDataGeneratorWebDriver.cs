/*
 * Base for HTTP drivers that keep a destination, a thread-safe set of arguments, and the status
 * and page from the last request. Subclasses supply Get and Post and use these helpers to encode
 * the arguments as a query string or as UTF-8 body bytes.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Contracts;
using HtmlAgilityPack;
using System.Net;
using System.Linq;
using System.Text;
using System.Web;

namespace BRASATEC.ZaldeVia {
internal abstract class CDataGeneratorWebDriver : IDisposable {
	protected const string UserAgent = "ZaldeVia8_4_8";
	public string Destination {
		get;
		set;
	}
	public string StatusDescription {
		get;
		protected set;
	}
	public HttpStatusCode StatusCode {
		get;
		protected set;
	}
	public ConcurrentDictionary<string, string> UrlArguments {
		get;
		protected set;
	}
	public HtmlDocument WebPage {
		get;
		protected set;
	}
	public string RawWebPage {
		get;
		protected set;
	}
	public abstract void Get();
	public abstract void Post();
	protected Uri MakeGetUrl() {
		Uri uri = new Uri(Destination);
		if(UrlArguments.Count > 0) {
			// If Destination already has a query, the arguments are joined with &, so a
			// destination ending ?a=1 with argument b=2 becomes ...?a=1&b=2. Otherwise ? starts a
			// new query.
			string tag = uri.Query != "" ? "&" : "?";
			uri = new Uri(Destination + tag + MakeUrlFromArguments());
		}
		return uri;
	}
	protected byte[] MakeUrlAsBytesFromArguments() {
		return Encoding.UTF8.GetBytes(MakeUrlFromArguments());
	}
	protected string MakeUrlFromArguments() {
		// Keys and values are URL-encoded separately. Pair order follows ConcurrentDictionary
		// enumeration, not insertion order.
		var arguments = UrlArguments.Select(kv => HttpUtility.UrlEncode(kv.Key) + "=" + HttpUtility.UrlEncode(kv.Value));
		return string.Join("&", arguments);
	}
	public virtual void Dispose() {
		UrlArguments.Clear();
	}
}
}
