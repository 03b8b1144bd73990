/*
 * Runs a generator, transformer and serializer chain and checks what reaches the consumer, and
 * also tests the SAX reader and the module model's configuration. PipelineTests creates one Chain
 * in a separate application domain whose base directory ends with a slash, and every test calls
 * into it through a proxy, since Chain is a MarshalByRefObject. Chain.Run wires the modules and
 * starts the generator. The serializer then hands its stream to processStream, which stores the
 * pipe name and text that Run returns as "pipe:output".
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using coonda.conf;
using Org.System.Xml.Sax;
using soltelio.abstracts;
using Xunit;

namespace Coonda.Tests
{
	// Runs in an application domain whose base directory ends with a separator, as the site's does.
	public class Chain : MarshalByRefObject, IStreamConsumer
	{
		public string pipe, output;

		public void processStream(Stream stream, string pipeName)
		{
			// Rewinds first so the whole written content is read, wherever the serializer left the
			// position.
			stream.Position = 0;
			pipe = pipeName;
			output = new StreamReader(stream).ReadToEnd();
		}

		/// <summary>
		/// Each run gets a new HttpContext rooted at this domain's base directory, and the modules
		/// receive that context.
		/// </summary>
		static HttpContext Context()
		{
			return new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "index.aspx", "", new StringWriter()));
		}

		// Joins the modules as coonda.executor.Executor does: generator -> transformer -> serializer -> consumer.
		public string Run(Hashtable generatorConf, Hashtable transformerConf, Hashtable serializerConf)
		{
			HttpContext context = Context();
			Hashtable shared = new Hashtable();
			// All three modules share one Hashtable, passed alongside each module's own
			// configuration.
			AbstractGenerator gen = new TextFileGenerator.TextFileGenerator(context, generatorConf, shared);
			AbstractTransformer tran = new XSLTTransformer.XSLTTransformer(context, transformerConf, shared);
			AbstractSerializer ser = new XHTMLSerializer.XHTMLSerializer(context, serializerConf, shared);
			gen.setConsumer(tran);
			tran.setConsumer(ser);
			ser.setConsumer(this, "textpipe");
			// Run reads pipe and output as soon as startProcessingData returns, so the chain must
			// have called processStream by then.
			gen.startProcessingData();
			return pipe + ":" + output;
		}
	}

	public class PipelineTests
	{
		/// <summary>
		/// Created once for the whole class. TrimEnd followed by appending '/' leaves exactly one
		/// trailing separator, so /bin and /bin/ both become /bin/.
		/// </summary>
		static readonly Chain chain = (Chain)AppDomain.CreateDomain("pipeline", null,
			new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/" })
			.CreateInstanceAndUnwrap(typeof(Chain).Assembly.FullName, typeof(Chain).FullName);

		/// <summary>
		/// A null key gives an empty table, used where a module should run with no settings.
		/// </summary>
		internal static Hashtable Conf(string key, string value)
		{
			Hashtable conf = new Hashtable();
			if (key != null) conf.Add(key, value);
			return conf;
		}

		static string Run(Hashtable generatorConf, Hashtable transformerConf, Hashtable serializerConf = null)
		{
			// A missing serializer configuration becomes an empty table.
			return chain.Run(generatorConf, transformerConf, serializerConf ?? new Hashtable());
		}

		[Fact]
		public void TransformerWithoutSheetDeliversEmptyDocument()
		{
			// With no xslt_sheet, the transformer is expected to emit <null /> and none of the
			// file's text.
			string result = Run(Conf("srcfile", "res/pipeline.txt"), Conf(null, null));
			Assert.DoesNotContain("Text", result);
			Assert.Contains("<null />", result);
		}

		[Fact]
		public void MissingTextFileGivesEmptyContent()
		{
			string result = Run(Conf("srcfile", "res/none.txt"), Conf("xslt_sheet", "pipeline.xsl"));
			Assert.Contains("<p />", result);
		}

		// raw.xsl writes the text unescaped (a bare &), which the serializer's sheet can't read.
		[Fact]
		public void SerializerSheetOverMalformedInputGivesEmptyContent()
		{
			// raw.xsl goes to the transformer and pipeline.xsl to the serializer. The result still
			// carries the textpipe prefix but none of the text.
			string result = Run(Conf("srcfile", "res/pipeline.txt"), Conf("xslt_sheet", "raw.xsl"), Conf("xslt_sheet", "pipeline.xsl"));
			Assert.StartsWith("textpipe:", result);
			Assert.DoesNotContain("Text", result);
		}

		class ElementNames : AbstractSAXHandler
		{
			public string names = "";
			public override void StartDocument() { }
			public override void EndDocument() { }
			/// <summary>
			/// Records only local element names, each followed by a space, so the expected string
			/// ends with a space.
			/// </summary>
			public override void StartElement(string uri, string name, string qName, IAttributes atts) { names += name + " "; }
			public override void EndElement(string uri, string name, string qName) { }
			public override void Characters(char[] ch, int start, int length) { }
		}

		[Fact]
		public void SaxReaderGivesEventsToHandlerSetBeforeParse()
		{
			ElementNames handler = new ElementNames();
			GeneralXMLReader reader = new GeneralXMLReader();
			reader.ContentHandler = handler;
			// The handler is set before Parse, and the events reach it during that call.
			reader.Parse(new MemoryStream(Encoding.UTF8.GetBytes("<Content><p /></Content>")));
			Assert.Equal("Content p ", handler.names);
		}

		// ConfigProvider adds the params of each conf of a module in turn; a later one of the same name stands.
		[Fact]
		public void RepeatedModuleParamTakesLaterValue()
		{
			ModuleModel module = new ModuleModel("text", "generator", "TextFileGenerator.dll");
			// The second srcfile replaces the missing file, so the text is read and appears with
			// its ampersand escaped.
			module.addConfigParam("srcfile", "res/none.txt");
			module.addConfigParam("srcfile", "res/pipeline.txt");
			Assert.Contains("Text &amp; more", Run(module.Config, Conf("xslt_sheet", "pipeline.xsl")));
		}
	}
}
