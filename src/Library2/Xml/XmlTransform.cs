/*
 * Runs XSLT over XML text. Each stylesheet path is compiled once and kept for later calls. The
 * output goes to a StringWriter whose Encoding reports UTF-8, so an XML declaration written by the
 * stylesheet names utf-8 rather than utf-16.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace Elderel.Library2.Xml
{
	public static class XmlTransform
	{
		private static readonly Dictionary<string, XslCompiledTransform> loaded = new Dictionary<string, XslCompiledTransform>();

		/// <summary>Transforms the XML text with the stylesheet at xslPath and returns the output.</summary>
		public static string Transform(string xml, string xslPath)
		{
			XslCompiledTransform transform;
			// The lock also covers the compile, so other callers wait while a first request loads
			// a path.
			lock (loaded)
				if (!loaded.TryGetValue(xslPath, out transform))
				{
					transform = new XslCompiledTransform();
					transform.Load(xslPath);
					loaded[xslPath] = transform;
				}
			StringWriter writer = new Utf8Writer();
			using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
				transform.Transform(reader, null, writer);
			return writer.ToString();
		}

		private class Utf8Writer : StringWriter
		{
			public override Encoding Encoding { get { return Encoding.UTF8; } }
		}
	}
}
