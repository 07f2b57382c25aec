using System;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using System.Collections.Generic;


namespace BraroLin.Common.Translation
{
	/// <summary>
	/// Translation system is based on simple key-value translations.
	/// English text can be "translated" to no other than itself.
	/// </summary>
	internal static class TranslationTools
	{
		#region Implementation

		#region SetLanguageFile

		/// <summary>
		/// Expects "[key]\r\nvalue\r\n[key2]\r\nvalue2...". The old table is cleared only after the
		/// file is read, so a file that cannot be opened leaves it unchanged. A file with no
		/// sections leaves it empty, and Translate then returns keys unchanged.
		/// </summary>
		public static void SetLanguageFile(string fileName)
		{
			string contents;
			using (StreamReader sr = new StreamReader(fileName))
			{
				contents = sr.ReadToEnd();

			}

			// parse contents, parse text in brackets (which represents a section).
			// Corresponding text block is the next chunk delimited with \r\n.
			// Get rid of last newline in this chunk, as it is the delimiter between
			// sections, not part of the text.
			_messages.Clear();
			int nextSectionStart;
			// An empty or one-character file skips the loop and leaves the table empty.
			for (int i = 0; i < contents.Length - 1; i = nextSectionStart)
			{
				// find section start
				int sectionKeyStart;
				if (i == 0) // first section, delimiter not found at offset 0, but the file may start right off.
					{
						if (contents[0] == '[')
						{
							sectionKeyStart = 1;
						}
						else
						{
							// IndexOf gives -1 when missing, so -1 + 3 == 2 means no header was
							// found.
							sectionKeyStart = contents.IndexOf("\r\n[", i) + 3;
							if (sectionKeyStart == 2)
							{
								// not found!
								return;
							}
						}
					}
				else
				{
					sectionKeyStart = contents.IndexOf("\r\n[", i);
					if (sectionKeyStart < 0)
					{
						// no more sections
						return;
					}
					// Skip the three characters of "\r\n[" so the key starts after the bracket.
					sectionKeyStart += 3;
				}
				// This points at "]"; the value starts three characters later, after "]\r\n".
				int sectionStart = contents.IndexOf("]\r\n", sectionKeyStart);
				if (sectionStart < 0)
				{
					// not found!
					return;
				}
				// The value runs up to the next header or to the end of the file. Example:
				// "[A]\r\nHi\r\n[B]" gives sectionStart 2 and next header 7, so length 7 - 2 - 3 =
				// 2, "Hi".
				nextSectionStart = contents.IndexOf("\r\n[", sectionStart + 1);
				if (nextSectionStart < 0)
				{
					nextSectionStart = contents.Length;
				}

				// compute section length
				int sectionLength = nextSectionStart - sectionStart - 3;
				// With "]\r\n[" the next header is found at sectionStart + 1, which gives -2. The
				// clamp turns this into an empty value that is then skipped.
				if (sectionLength < 0)
					sectionLength = 0;

				string sectionKey = contents.Substring(sectionKeyStart, sectionStart - sectionKeyStart);
				// All trailing CR/LF are removed, including blank lines before the next header.
				string messageValue = contents.Substring(sectionStart + 3, sectionLength).TrimEnd('\r', '\n');
				// Sections with an empty key or value are dropped. A repeated key keeps the last
				// value.
				if (string.IsNullOrEmpty(sectionKey) || string.IsNullOrEmpty(messageValue))
					continue;
				_messages[sectionKey] = messageValue;
			}
		}

		#endregion


		#region Translate
		/// <param name="text">unique key, which stands for its parameter.</param>
		/// <returns>Translated value, or same string as parameter.</returns>
		public static string Translate(this string text)
		{
			// With no language file loaded, even a null text comes back as-is. Once loaded, a null
			// key makes TryGetValue throw.
			if (_messages.Count == 0)
			{
				return text;
			}

			string translation;
			if (_messages.TryGetValue(text, out translation))
			{
				return translation;
			}
			else
			{
				return text;
			}
		}
		#endregion

		#region TranslateForm


		/// <summary>
		/// Translate all controls and the menu of the given form.
		/// </summary>
		public static void TranslateForm(Form form, params Control[] ignoreControls)
		{
			// translate form controls
			TranslateControl(form, new List<Control>(ignoreControls));

			// translate form menu
			MainMenu menu = form.Menu;
			if (menu != null)
			{
				// temporarily remove the menu and add it back to the form so the menu would render itself.
				form.Menu = null;

				TranslateControl(menu);
				form.Menu = menu;
			}
		}
		#endregion


		#region TranslateControl

		/// <summary>
		/// An ignored control is skipped with its whole subtree. NumericUpDown is skipped because
		/// its Text holds the numeric value.
		/// </summary>
		private static void TranslateControl(Control control, List<Control> ignoreControls)
		{
			// ignore some controls
			if (ignoreControls.Contains(control))
			{
				return;
			}
			if (control is NumericUpDown)
			{
				return;
			}


			// translate this control
			if (!string.IsNullOrEmpty(control.Text))
			{
				control.Text = control.Text.Translate();
			}

			// A parent is translated before its children.
			foreach (Control childControl in control.Controls)
			{
				// translate sub-controls
				TranslateControl(childControl, ignoreControls);
			}

			// translate special properties
			if (control is ListView)
			{
				foreach (ColumnHeader header in ((ListView)control).Columns)
				{
					TranslateControl(header);
				}
			}
			else if (control is ComboBox)
			{
				ComboBox combo = (ComboBox)control;
				for (int i = 0; i < combo.Items.Count; i++)
				{
					// Every item must be a string, or the cast throws.
					combo.Items[i] = ((string)combo.Items[i]).Translate();
				}
			}

		}

		private static void TranslateControl(ColumnHeader control)
		{
			control.Text = control.Text.Translate();
		}

		private static void TranslateControl(Menu control)
		{
			// MenuItem derives from Menu, so this recursion walks all submenus.
			foreach (MenuItem item in control.MenuItems)
			{
				item.Text = item.Text.Translate();

				// translate childs
				TranslateControl(item);
			}
		}


		#endregion

        #endregion


        #region Properties
        private static Dictionary<string, string> _messages = new Dictionary<string, string>();

        #endregion
    }

    #region TranslationMessageNotFoundException

    internal class TranslationMessageNotFoundException : Exception
    {
        public TranslationMessageNotFoundException(string message)
            : base(message)
        { }
    }
    #endregion
}
