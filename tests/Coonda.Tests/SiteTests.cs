/*
 * Drives the running site over HTTP and checks the pages it renders. The tests cover which page a
 * query selects, which widgets appear and what they contain, and how login, logout and a facet
 * link change later responses. Request sends a GET, or a URL-encoded POST when a form is given,
 * and shares cookies when a container is passed so the session lasts between calls. Widget
 * extracts one widget's JSON object by its id, so most assertions look inside that object, where
 * quotes and slashes appear backslash-escaped.
 */
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Coonda.Tests
{
	// Runs against the site started by start.sh (nginx on 127.0.0.1:8080 in front of fastcgi-mono-server4).
	public class SiteTests
	{
		internal const string Site = "http://127.0.0.1:8080/index.aspx";

		/// <summary>
		/// Without a cookie container, each call starts a fresh session. Proxy is cleared so the
		/// request goes directly to the site address.
		/// </summary>
		internal static string Request(string query, CookieContainer cookies = null, string form = null)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Site + query);
			request.Proxy = null;
			request.Timeout = 120000;
			request.CookieContainer = cookies ?? new CookieContainer();
			if (form != null)
			{
				byte[] body = Encoding.UTF8.GetBytes(form);
				request.Method = "POST";
				request.ContentType = "application/x-www-form-urlencoded";
				// The body is written before GetResponse, which sends the request.
				using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
			}
			using (WebResponse response = request.GetResponse())
				return new StreamReader(response.GetResponseStream()).ReadToEnd();
		}

		// The JSON object of one widget, as Merger writes it into the layout.
		internal static string Widget(string page, string id)
		{
			// Matches lazily from the widget's id to the first position field after it, so the
			// result is one widget even when others follow. It returns null when the id is absent,
			// so tests can assert that a widget is missing.
			Match m = Regex.Match(page, "\\{\"id\": \"" + id + "\",.*?\"position\": \"[^\"]*\"\\}");
			return m.Success ? m.Value : null;
		}

		[Fact]
		public void MainPageShowsTransformedTextAtItsPosition()
		{
			string page = Request("?www=mainpage");
			Assert.Contains("\"page_name\": \"mainpage\"", page);
			string widget = Widget(page, "textpipe");
			Assert.NotNull(widget);
			// Inside the widget's JSON, the markup's quotes appear as backslash-quote, hence the
			// triple backslashes in the C# literal.
			Assert.Contains("<p class=\\\"text\\\">Welcome to Coonda: this text comes from a file in the site.", widget);
			Assert.Contains("Entry is free ($0).", widget);
			Assert.EndsWith("\"position\": \"main\"}", widget);
			Assert.Contains("<div id=\"main\">", page);
			// a page without header tags or load events leaves no placeholders
			Assert.Contains("<body onload=\"placeWidgets();\">", page);
			// No {{ left anywhere means every template placeholder was replaced.
			Assert.DoesNotContain("{{", page);
		}

		[Fact]
		public void MissingOrUnknownPageServesMainPage()
		{
			// Both an absent www parameter and an unknown page name fall back to mainpage.
			Assert.Contains("\"page_name\": \"mainpage\"", Request(""));
			Assert.Contains("\"page_name\": \"mainpage\"", Request("?www=nosuchpage"));
		}

		[Fact]
		public void DummyModulePipeYieldsNoWidgetAndRestRenders()
		{
			string page = Request("?www=dummypage");
			Assert.Contains("\"page_name\": \"dummypage\"", page);
			// The dummy pipe produces no widget object at all, while the text pipe on the same
			// page still renders.
			Assert.Null(Widget(page, "dummypipe"));
			Assert.NotNull(Widget(page, "textpipe"));
		}

		// GoogleMapGenerator reaches the geocoder stand-in through web.config's defaultProxy.
		[Fact]
		public void MapPageCarriesScriptWithGazetteerCoordinatesAndMapDiv()
		{
			// asked three times: each answer needs a connection to the geocoder that the one before gave back
			for (int i = 0; i < 3; i++)
			{
				string page = Request("?www=mappage");
				// The coordinates script must sit in the head, so only the text before </head> is
				// searched.
				Assert.Contains("new GLatLng(48.1486,17.1077)", page.Substring(0, page.IndexOf("</head>")));
				Assert.Contains("<body onload=\"placeWidgets();initialize()\">", page);
				Assert.Contains("<div id=\\\"map_canvas\\\" style=\\\"height: 300px\\\"", Widget(page, "mappipe"));
			}
		}

		[Fact]
		public void UnknownPlaceAddsNoScriptAndLeavesWidgetEmpty()
		{
			string page = Request("?www=nowherepage");
			Assert.DoesNotContain("GLatLng", page);
			Assert.Contains("<body onload=\"placeWidgets();\">", page);
			// The widget's content is only the XML declaration, followed by the separator to the
			// next field.
			Assert.Contains("\"content\": \"<?xml version=\\\"1.0\\\" encoding=\\\"utf-8\\\"?>\" ,", Widget(page, "nowherepipe"));
			Assert.NotNull(Widget(page, "textpipe"));
		}

		// FacticGenerator asks the SPARQL endpoint stand-in over the shipped job-offer data.
		[Fact]
		public void FacticPageShowsFacetsAndRestrictionLinkNarrowsOffers()
		{
			CookieContainer cookies = new CookieContainer();
			string first = Widget(Request("?www=facticpage", cookies), "facticpipe");
			// Counts result entries in the escaped widget markup. The link pattern captures a
			// restriction's query string and the count shown beside it in parentheses.
			int offers = Regex.Matches(first, "class=\\\\\"result\\\\\"").Count;
			Match link = Regex.Match(first, "href=\\\\\"index.aspx(\\?www=facticpage[^\\\\]*)\\\\\">[^<]*<\\\\/a><span class=\\\\\"count\\\\\">\\((\\d+)\\)");
			Assert.True(offers > 0 && link.Success, first);
			Assert.Contains("<div class=\\\"facet\\\">", first);

			// The captured href is HTML-encoded, so &amp; is turned back into & before sending.
			// The same cookies are reused so the session carries over.
			string narrowed = Widget(Request(link.Groups[1].Value.Replace("&amp;", "&"), cookies), "facticpipe");
			int left = Regex.Matches(narrowed, "class=\\\\\"result\\\\\"").Count;
			Assert.True(left < offers, narrowed);
			// The number beside the link must equal the offers left after following it, so a link
			// labelled (3) must leave exactly 3 results.
			Assert.Equal(int.Parse(link.Groups[2].Value), left);
			Assert.Contains("class=\\\"selected\\\"", narrowed);
		}

		// Login goes through coonda.Authorizator against the Coonda database (SQL Server stand-in); seed user demo/demo.
		[Fact]
		public void LoginShowsPrivatePipeAndLogoutEndsIt()
		{
			CookieContainer cookies = new CookieContainer();
			// The form post logs in, and the shared cookie container keeps the session, so the
			// following GET still shows the private pipe.
			string page = Request("?www=mainpage", cookies, "auth_login=demo&auth_pass=demo");
			Assert.Contains("\"user_id\": \"demo\"", page);
			Assert.Contains("Members only", Widget(page, "privatepipe"));
			Assert.NotNull(Widget(Request("?www=mainpage", cookies), "privatepipe"));

			// auth_logout=1 ends the login: user_id becomes empty and the private widget is gone.
			page = Request("?www=mainpage&auth_logout=1", cookies);
			Assert.Contains("\"user_id\": \"\"", page);
			Assert.Null(Widget(page, "privatepipe"));
		}

		[Fact]
		public void WrongPasswordLeavesVisitorAnonymous()
		{
			string page = Request("?www=mainpage", null, "auth_login=demo&auth_pass=wrong");
			Assert.Contains("\"user_id\": \"\"", page);
			Assert.Null(Widget(page, "privatepipe"));
			Assert.NotNull(Widget(page, "textpipe"));
		}

		[Fact]
		public void LoginProcessorShowsUserIdAndLogin()
		{
			// An anonymous visitor shows user id 0 and an empty login element. After login, the
			// seed user shows id 1 and the login demo.
			Assert.Contains("user_id\\\">0<\\/span>: <span class=\\\"user_login\\\" \\/>", Widget(Request("?www=mainpage"), "loginpipe"));
			string widget = Widget(Request("?www=mainpage", null, "auth_login=demo&auth_pass=demo"), "loginpipe");
			Assert.Contains("user_id\\\">1<\\/span>: <span class=\\\"user_login\\\">demo<\\/span>", widget);
		}

		[Fact]
		public void SqlProcessorShowsRowsAndStaysEmptyWithoutServer()
		{
			string page = Request("?www=sqlpage");
			string rows = Widget(page, "sqlpipe");
			// The sqlpipe result set holds pipe rows as Field elements. The pipe with no server
			// still renders a widget, but with no ResultSet.
			Assert.Contains("<ResultSet name=\\\"pipes\\\"><Row><Field name=\\\"PipeID\\\" value=\\\"1\\\" \\/><Field name=\\\"PipeSystemName\\\" value=\\\"privatepipe\\\" \\/><\\/Row>", rows);
			Assert.DoesNotContain("ResultSet", Widget(page, "sqlnoserverpipe"));
		}
	}
}
