/*
 * Converts an object into tab-indented XML text and reads such text back into a typed object,
 * using XmlSerializer in both directions.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace BraroLin.TeldeLin.OneEs.OneEsEquipmentDriver.XmlEntites
{
	internal static class XmlTools
	{
		public static string Serialize(object obj)
		{
			// The serializer is built from the runtime type, so a null obj throws before anything
			// is written.
			var xmlser = new XmlSerializer(obj.GetType());
			var sbData = new StringBuilder();
			var xws = new XmlWriterSettings { Indent = true, IndentChars = "\t" };

			using (var tw = new StringWriter(sbData))
				using (var xw = XmlWriter.Create(tw, xws))
				{
					xmlser.Serialize(xw, obj);
				}

			return sbData.ToString();
		}

		public static T Deserialize<T>(string xml)
		{
			T res;

			var xmlser = new XmlSerializer(typeof(T));
			using (var str = new StringReader(xml))
				res = (T)xmlser.Deserialize(str);

			return res;
		}
	}
}
