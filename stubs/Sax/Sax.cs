// Replacement for the SAX for .NET library (AElfred.SaxDriver, Org.System.Xml.Sax, Org.System.Xml.Sax.Helpers),
// which no package registry serves. It holds only what soltelio uses and parses with System.Xml,
// raising the SAX events on the content handler that was set.
using System;
using System.IO;
using System.Xml;

namespace Org.System.Xml.Sax
{
	public class InputSource<T>
	{
		public InputSource(T source) { Source = source; }
		public T Source { get; private set; }
	}

	public interface IAttributes { }

	public interface IContentHandler
	{
		void StartDocument();
		void EndDocument();
		void StartElement(string uri, string localName, string qName, IAttributes atts);
		void EndElement(string uri, string localName, string qName);
		void Characters(char[] ch, int start, int length);
	}

	public interface IErrorHandler
	{
		void FatalError(Exception error);
	}
}

namespace Org.System.Xml.Sax.Helpers
{
	public class DefaultHandler : IContentHandler, IErrorHandler
	{
		public virtual void StartDocument() { }
		public virtual void EndDocument() { }
		public virtual void StartElement(string uri, string localName, string qName, IAttributes atts) { }
		public virtual void EndElement(string uri, string localName, string qName) { }
		public virtual void Characters(char[] ch, int start, int length) { }
		public virtual void FatalError(Exception error) { throw error; }
	}
}

namespace AElfred
{
	using Org.System.Xml.Sax;

	public class SaxDriver
	{
		public IContentHandler ContentHandler { get; set; }
		public IErrorHandler ErrorHandler { get; set; }

		public void Parse(InputSource<Stream> input)
		{
			try
			{
				// The DOCTYPE is skipped and no DTD or lexical events are raised, which a SAX
				// parser can report through further handlers that this stub does not have.
				Run(XmlReader.Create(input.Source, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }));
			}
			catch (XmlException e)
			{
				if (ErrorHandler == null) throw;
				ErrorHandler.FatalError(e);
			}
		}

		void Run(XmlReader reader)
		{
			IContentHandler handler = ContentHandler;
			if (handler == null) { while (reader.Read()) { } return; }
			handler.StartDocument();
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						string uri = reader.NamespaceURI, local = reader.LocalName, qName = reader.Name;
						bool empty = reader.IsEmptyElement;
						// The attributes argument is always null here, and IAttributes has no
						// members; a SAX parser passes an attributes object, empty when the
						// element has none.
						handler.StartElement(uri, local, qName, null);
						if (empty) handler.EndElement(uri, local, qName);
						break;
					case XmlNodeType.EndElement:
						handler.EndElement(reader.NamespaceURI, reader.LocalName, reader.Name);
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
						char[] text = reader.Value.ToCharArray();
						handler.Characters(text, 0, text.Length);
						break;
				}
			}
			handler.EndDocument();
		}
	}
}
