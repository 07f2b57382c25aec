/*
 * Weight-barcode masks stored in the WeightMask table, either in the classic letter form or as a
 * raw regular expression. Regexp turns either kind into a Regex on each access, converting classic
 * masks through ClassicToRegexp first. The second constructor imports a mask item as a classic
 * mask flagged From1C.
 */
using BraroLin.IxbeNiaOnline.Common.Attributes;
using BraroLin.IxbeNiaOnline.Common;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
	internal enum WeightMaskType
	{
		[Description("Классическая форма")]
		ClassicForm = 1,
		[Description("Регулярное выражение")]
		Regexp = 2,
	}

	/// <summary>
	/// Маска весового штрихкода: классическая форма (C — код товара, W — вес в граммах, Q — количество,
	/// N — код узла, F и K — любые цифры, цифры — сами себя) или регулярное выражение с группами code, weight, qty, node.
	/// </summary>
	internal class WeightMask
	{
		public Guid Id { get; set; }
		public string Name { get; set; }
		public WeightMaskType Type { get; set; }
		public bool From1C { get; set; }
		public string MaskText { get; set; }

		[NotMapped]
		public Regex Regexp
		{
			// A new Regex is built on every read; a non-classic MaskText is used as the pattern as
			// it stands, so an invalid pattern throws ArgumentException here.
			get { return new Regex( Type == WeightMaskType.ClassicForm ? ClassicToRegexp( MaskText ) : MaskText ); }
		}

		public WeightMask()
		{
		}

		public WeightMask( WeightMaskItem oneEsWeightMask )
		{
			// Each import gets a new Id, so importing the same item twice yields two separate
			// masks.
			Id = Guid.NewGuid();
			Name = oneEsWeightMask.Name;
			Type = WeightMaskType.ClassicForm;
			From1C = true;
			MaskText = oneEsWeightMask.Mask;
		}

		public override string ToString()
		{
			return string.Format( "\"{0}\" ({1}): {2}", Name, Type.Description(), MaskText );
		}

		/// <summary>
		/// Each run of one repeated character becomes one token: a mapped letter becomes a named
		/// group of that many digits, digits are copied literally, and anything else becomes an
		/// unnamed \d{n}. The whole pattern is anchored with ^ and $. For example, 21CCCCCWWWWWK
		/// gives ^21, a code group of \d{5}, a weight group of \d{5}, then \d{1}$.
		/// </summary>
		private static string ClassicToRegexp( string mask )
		{
			var groups = new Dictionary<char, string>
			{
				{ 'C', Consts.WeightMask.GroupCode },
				{ 'W', Consts.WeightMask.GroupWeight },
				{ 'Q', Consts.WeightMask.GroupQty },
				{ 'N', Consts.WeightMask.GroupNode },
			};
			var sb = new StringBuilder( "^" );
			for( var i = 0; i < mask.Length; )
			{
				var j = i;
				while( j < mask.Length && mask[j] == mask[i] ) j++;
				string group;
				if( groups.TryGetValue( mask[i], out group ) )
					sb.AppendFormat( @"(?<{0}>\d{{{1}}})", group, j - i );
				else if( char.IsDigit( mask[i] ) )
					sb.Append( mask, i, j - i );
				else
					sb.AppendFormat( @"\d{{{0}}}", j - i );
				i = j;
			}
			return sb.Append( "$" ).ToString();
		}
	}
}
