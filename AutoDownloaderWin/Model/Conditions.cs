/*
 * Turns the if:Model, if:Vendor and if:Platform attributes of a script element into a list of
 * Condition combinations and tests them against a device. Through schema appinfo, each attribute
 * value may expand to several comma-separated names. The three lists are crossed so that every
 * model, vendor and platform name appear together in some combination. AreMet succeeds when any
 * one combination fits, and an element without these attributes has no list at all, so it always
 * passes.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using BraroLin.Common.ActiveSync;



namespace BraroLin.Installation.AutoDownloaderWin.Model
{
	internal class Conditions
	{
		/// <summary>
		/// Builds an instance with no conditions, so AreMet always returns true; InstallDirectory
		/// uses this for directories given as a plain attribute.
		/// </summary>
		internal Conditions(InstallationScript parentScript)
		{
			ParentScript = parentScript;
			_conditions = null;
		}

		internal Conditions(InstallationScript parentScript, XmlElement node, XmlNamespaceManager nm)
		{
			ParentScript = parentScript;
			_conditions = null;

			XmlAttribute modelAttr = (XmlAttribute)node.SelectSingleNode("@if:Model", nm);
			XmlAttribute vendorAttr = (XmlAttribute)node.SelectSingleNode("@if:Vendor", nm);
			XmlAttribute platformAttr = (XmlAttribute)node.SelectSingleNode("@if:Platform", nm);

			// Leaving _conditions null here is what makes AreMet return true for elements without
			// conditions.
			if (modelAttr == null && vendorAttr == null && platformAttr == null)
			{
				return;
			}

			// Each list starts as one null, a wildcard, so an absent attribute still adds one pass
			// to the cross product below instead of zero.
			TerminalModel?[] models = new TerminalModel?[] { null };
			TerminalManufacturer?[] vendors = new TerminalManufacturer?[] { null };
			Platform?[] platforms = new Platform?[] { null };

			if (modelAttr != null)
			{
				// If the schema annotates the chosen enumeration value with appinfo text, that
				// text lists the real names separated by commas; otherwise the attribute value is
				// the only name. Appinfo "A,B" yields two models.
				string sAttrValue = Util.GetAttributeSchemaAppInfo(modelAttr);
				string[] attrValues;
				if (!string.IsNullOrEmpty(sAttrValue))
				{
					attrValues = sAttrValue.Split(',');
				}
				else
				{
					attrValues = new string[] { modelAttr.Value };
				}
				models = new TerminalModel?[attrValues.Length];
				for (int i = 0; i < attrValues.Length; i++)
				{
					if (attrValues[i] != null)
					{
						// Enum.Parse here is case-sensitive and throws ArgumentException for a
						// name that is not in TerminalModel.
						models[i] = (TerminalModel)Enum.Parse(typeof(TerminalModel), attrValues[i]);
					}
				}
			}

			if (vendorAttr != null)
			{
				string sAttrValue = Util.GetAttributeSchemaAppInfo(vendorAttr);
				string[] attrValues;
				if (!string.IsNullOrEmpty(sAttrValue))
				{
					attrValues = sAttrValue.Split(',');
				}
				else
				{
					attrValues = new string[] { vendorAttr.Value };
				}
				vendors = new TerminalManufacturer?[attrValues.Length];
				for (int i = 0; i < attrValues.Length; i++)
				{
					if (attrValues[i] != null)
					{
						vendors[i] = (TerminalManufacturer)Enum.Parse(typeof(TerminalManufacturer), attrValues[i]);
					}
				}
			}

			if (platformAttr != null)
			{
				string sAttrValue = Util.GetAttributeSchemaAppInfo(platformAttr);
				string[] attrValues;
				if (!string.IsNullOrEmpty(sAttrValue))
				{
					attrValues = sAttrValue.Split(',');
				}
				else
				{
					attrValues = new string[] { platformAttr.Value };
				}
				platforms = new Platform?[attrValues.Length];
				for (int i = 0; i < attrValues.Length; i++)
				{
					if (attrValues[i] != null)
					{
						platforms[i] = (Platform)Enum.Parse(typeof(Platform), attrValues[i]);
					}
				}
			}

			// construct conditions
            _conditions = new List<Condition>();
            // Cross product: 2 models, no vendor attribute and 3 platforms yield 2 × 1 × 3 = 6
            // conditions, each with a null vendor.
            foreach (TerminalModel? m in models)
            {
                foreach (TerminalManufacturer? v in vendors)
                {
                    foreach (Platform? p in platforms)
                    {
                        Condition cond = new Condition() { Model = m, Vendor = v, Platform = p };
                        _conditions.Add(cond);
                    }
                }
            }



		}

		#region Properties_ReadOnly

		public InstallationScript ParentScript
		{
			get;
			private set;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Check the current state of this instance against ParentScript's CurrentVendor, CurrentModel and CurrentPlatform.
		/// </summary>
		/// <returns>true if current state matches ParentScript's current vendor, model and platform, false otherwise.</returns>
		public bool AreMet()
		{
			// The device values are read from the parent script each time this is called, so the
			// result follows any later change to them.
			return AreMet(ParentScript.CurrentVendor, ParentScript.CurrentModel, ParentScript.CurrentPlatform);
		}

		/// <summary>
		/// Check the current state of this instance against the given parameters.
		/// </summary>
		/// <returns>true if current state matches the given parameters, false otherwise.</returns>
		public bool AreMet(TerminalManufacturer vendor, TerminalModel model, Platform platform)
		{
			// An empty list is handled the same way as having no conditions.
			if (_conditions == null || _conditions.Count == 0)
			{
				return true;
			}

			// A condition matches when each of its parts is either null or equal to the argument,
			// and the first match returns true. The list therefore acts as an OR of AND-ed parts:
			// Model=M1 with a null vendor matches any vendor on model M1.
			foreach (Condition cond in _conditions)
			{
				if (cond.Vendor.HasValue && cond.Vendor != vendor)
					continue;
				if (cond.Model.HasValue && cond.Model != model)
					continue;
				if (cond.Platform.HasValue && cond.Platform != platform)
					continue;

				// all conditions are met
				return true;
			}
			// Reached only when conditions exist and none of them fits the device.
			return false;
		}

		#endregion

		#region Properties
		private List<Condition> _conditions
		{
			get;
			set;
		}
		#endregion
	}
}
