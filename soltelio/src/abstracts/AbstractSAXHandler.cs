/*
 * Base for the SAX content handlers given to GeneralXMLReader: a subclass must supply the
 * document, element and character callbacks that the parser raises while it reads a stream.
 */
using System;
using Org.System.Xml.Sax.Helpers;
using Org.System.Xml.Sax;

namespace soltelio.abstracts
{
	public abstract class AbstractSAXHandler:DefaultHandler
	{
		protected AbstractSAXHandler() {}
		
		public override abstract void StartDocument();
		public override abstract void EndDocument();
		public override abstract void StartElement(String uri, String name, String qName,IAttributes atts);
		public override abstract void EndElement(String uri, String name, String qName);
		public override abstract void Characters(char[] ch, int start, int length);
	}
}
