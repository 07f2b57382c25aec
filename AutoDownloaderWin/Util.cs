using System.Xml;
using System.Xml.Schema;

using System.Collections.Generic;



namespace BraroLin.Installation.AutoDownloaderWin
{
	internal static class Util
	{
		#region Implementation

		#region IEnumerable<T>.Cast

		/// <summary>
		/// Performs a cast on each element of an untyped enumerable object.
		/// Usefull when enumerating a member of an outer foreach if the member is of type IEnumerable 
		/// and the type of the elements it contains in unknown. User should use the actual type as a template parameter.
		/// </summary>
		/// <typeparam name="T">The type of element to cast the nongeneric enumerable objects elements to.</typeparam>
		/// <param name="nongenericEnumerable">An untyped enumerable object to perform a cast on its elements.</param>
		/// <returns>Enumerable of type T.</returns>
		public static IEnumerable<T> CastEnum<T>(System.Collections.IEnumerable nongenericEnumerable)
		{
			// Deferred: each cast runs during enumeration and throws at the first element not of
			// type T.
			foreach (object value in nongenericEnumerable)
			{
				yield return (T)value;
			}
		}

		#endregion

		#region GetAttributeSchemaAppInfo

		/// <summary>
		/// Finds the schema enumeration facet equal to the attribute's value and returns the text
		/// of its first non-empty appinfo. Returns null when no facet matches. The attribute's
		/// schema type must be a simple-type restriction, and a matching facet must have an
		/// annotation, or a cast or dereference throws.
		/// </summary>
		internal static string GetAttributeSchemaAppInfo(XmlAttribute attribute)
		{
			foreach (XmlSchema schema in attribute.OwnerDocument.Schemas.Schemas(attribute.NamespaceURI))
			{
				XmlSchemaAttribute schemaAttribute = (XmlSchemaAttribute)schema.Attributes[new XmlQualifiedName(attribute.LocalName, attribute.NamespaceURI)];
				foreach (XmlSchemaEnumerationFacet facet in ((XmlSchemaSimpleTypeRestriction)schemaAttribute.SchemaType.Content).Facets)
				{
					if (facet.Value == attribute.Value)
					{
						foreach (XmlSchemaObject item in facet.Annotation.Items)
						{
							XmlSchemaAppInfo appInfoTag = item as XmlSchemaAppInfo;
							if (appInfoTag != null)
							{
								// An empty appinfo is skipped and the search goes on.
								if (appInfoTag.Markup.Length > 0)
								{
									return appInfoTag.Markup[0].InnerText;
								}
							}
						}
					}
				}
			}
			return null;
		}

		#endregion

		internal static void SetElementAttribute(XmlElement node, string attrName, string attrValue)
		{
			// For some reason values should not be saved with "script" namespace prefix
			// since this changes the actual attribute name.
			XmlAttribute attr = node.Attributes[attrName];
			// An existing attribute is reused so no duplicate is appended.
			if (attr == null)
			{
				attr = node.OwnerDocument.CreateAttribute(attrName);
				node.Attributes.Append(attr);
			}
			attr.Value = attrValue;
		}

		#endregion
	}
}
