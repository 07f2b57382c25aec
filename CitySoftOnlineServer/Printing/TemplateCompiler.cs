/*
 * Turns one XML print-template file into a compiled .NET type at run time. Compile reads the
 * template's description, data and script sections into fields, writes a C# source file into a new
 * temporary directory, compiles it in memory with CodeDom, and instantiates the generated
 * description class as Description. The data section becomes the body of a Render method:
 * brace-delimited parts turn into expressions passed to AppendData, and everything else turns into
 * literal text passed to Append. Dispose deletes the temporary directory unless the template set
 * its debug attribute.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;
using log4net;

namespace BraroLin.IxbeNiaOnline.Server.Printing
{
	/// <summary>
	/// Used once per file: construct with the path, call Compile, read Description, then Dispose.
	/// </summary>
	internal sealed class TemplateCompiler : IDisposable
	{
		private ILog _log;

		private string _filename;
		private string _codefile;
		private bool _debug;
		/// <summary>
		/// Raw data-section text and the XML line it starts on; GenerateCodeFile advances
		/// _dataLineNumber as it walks the text, so each #line directive points back to the
		/// template's current line.
		/// </summary>
		private string _data;
		private int _dataLineNumber;
		/// <summary>
		/// C# copied verbatim into the generated template class after Render; null when the
		/// template has no script element.
		/// </summary>
		private string _script;
		private int _scriptLineNumber;

		private string _className;
		private string _descriptionClassName;
		private string _id;
		private string _name;
		private string _encoding;
		private double _width;
		private double _height;
		private MeasureUnit _unit;
		private PrinterType _printerType;
		private PrinterLanguage _printerLanguage;
		private string _сomment;
		private string _author;
		private string _locale;
		/// <summary>
		/// Filled from description/properties; a repeated key keeps its last value.
		/// </summary>
		private Dictionary<string, string> _properties = new Dictionary<string, string>();

		/// <summary>
		/// A fresh GUID-named directory under the system temp path for each compilation, holding
		/// template.cs and the compiler's intermediate files.
		/// </summary>
		private string _tempDir;
		private TempFileCollection _tempFiles;

		/// <summary>
		/// Set only after every step of Compile succeeds; stays null if any step throws.
		/// </summary>
		public TemplateDescriptionBase Description { get; private set; }

		public TemplateCompiler( string filename )
		{
			_log = Program.GetLogger( GetType() );
			_filename = filename;
		}

		public void Compile()
		{
			_log.DebugFormat( "Компиляция формата {0}", _filename );

			var sourceFile = new FileInfo( _filename );

			// Must run first: it sets _debug, which decides whether temp files are kept, and _id,
			// from which both class names below are built.
			ParseTemplate();

			_tempDir = Path.Combine( Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) );

			if( _debug )
			{
				_log.DebugFormat( "Отладка включена. Файлы будут сохранены после компиляции в каталоге {0}", _tempDir );
			}

			_log.DebugFormat( "Временный каталог: {0}", _tempDir );

			Directory.CreateDirectory( _tempDir );
			// The keepFiles argument is _debug, so the compiler's intermediates survive only in
			// debug mode.
			_tempFiles = new TempFileCollection( _tempDir, _debug );

			_codefile = Path.Combine( _tempDir, "template.cs" );
			_tempFiles.AddFile( _codefile, _debug );

			// GenerateCodeFile writes classes under these names and the type lookup below searches
			// for them, so both must use the same values.
			_className = SharpTools.EscapeClassName( _id );
			_descriptionClassName = _className + "Description";

			GenerateCodeFile();
			var asm = GenerateAssembly();

			var sourceProperties = new TemplateSourceProperties( sourceFile );

			// The description constructor takes the TemplateSourceProperties; the registry later
			// reads them back through SourceProperties to detect changed files.
			var descriptionType = asm.GetType( Consts.TemplateCompiler.GeneratedNamespace + "." + _descriptionClassName );
			Description = (TemplateDescriptionBase)Activator.CreateInstance( descriptionType, sourceProperties );
		}

		/// <summary>
		/// Scanner state for the data section: Text characters are emitted inside an Append string
		/// literal, Code characters inside an AppendData expression.
		/// </summary>
		private enum BlockType
		{
			Code,
			Text
		}

		public void Dispose()
		{
			if( _tempFiles != null )
				( (IDisposable)_tempFiles ).Dispose();

			_tempFiles = null;

			// In debug mode the whole directory, including template.cs, stays on disk; otherwise a
			// failed delete is logged rather than propagated.
			if( !_debug )
			{
				try
				{
					Directory.Delete( _tempDir, true );
				}
				catch( Exception ex )
				{
					_log.Warn( "Ошибка удаления временного каталога " + _tempDir, ex );
				}
			}
		}

		private void ParseTemplate()
		{
			var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
			XDocument xd;

			// Whitespace is preserved so data text reaches Render unchanged, and line info is kept
			// so ParseCData can report where each section starts.
			using( var reader = XmlReader.Create( _filename, readerSettings ) )
				xd = XDocument.Load( reader, LoadOptions.PreserveWhitespace | LoadOptions.SetLineInfo );

			XNamespace ns = Consts.TemplateCompiler.TemplateNamespace;

			var template = xd.Element( ns + "template" );
			// A missing debug attribute means false; a value that is not a valid boolean makes the
			// explicit cast throw.
			_debug = (bool?)template.Attribute( "debug" ) ?? false;

			ParseCData( template.Element( ns + "data" ), out _data, out _dataLineNumber );
			ParseCData( template.Element( ns + "script" ), out _script, out _scriptLineNumber );

			var description = template.Element( ns + "description" );
			_id = (string)description.Element( ns + "id" );

			if( String.IsNullOrEmpty( _id ) )
				throw new TemplateFormatException( "Отсутствует обязательный атрибут «код шаблона» (/template/description/@id)." );

			_name = (string)description.Element( ns + "name" );

			if( String.IsNullOrEmpty( _name ) )
				throw new TemplateFormatException( "Отсутствует обязательный атрибут «название шаблона» (/template/description/@name)." );

			_encoding = (string)description.Element( ns + "encoding" );

			// Falls back to the current culture's ANSI code page number, such as 1252;
			// GenerateCodeFile emits an all-digit value as a numeric code page.
			if( String.IsNullOrEmpty( _encoding ) )
				_encoding = CultureInfo.CurrentCulture.TextInfo.ANSICodePage.ToString();

			_locale = (string)description.Element( ns + "locale" );

			var size = description.Element( ns + "size" );

			// A missing size element or attribute yields 0.
			_width = (double?)size?.Attribute( "width" ) ?? 0;
			_height = (double?)size?.Attribute( "height" ) ?? 0;

			var sUnit = (string)size?.Attribute( "unit" );
			// 0 stays when no unit is given; an unknown unit throws with every accepted key
			// listed.
			_unit = 0;

			if( !String.IsNullOrEmpty( sUnit ) && !Consts.TemplateCompiler.Units.TryGetValue( sUnit, out _unit ) )
			{
				var allowed = String.Join( ", ", Consts.TemplateCompiler.Units.Keys.ToArray() );
				throw new TemplateFormatException( "Неизвестная единица измерения (/template/description/size/@unit): " + sUnit + ". Допустимые значения: " + allowed );
			}

			var sPrinterType = (string)description.Element( ns + "printer" )?.Attribute( "type" );

			// Built before either check because both error messages list it.
			var allowedPrinterTypes = String.Join( ", ", Enum.GetValues( typeof( PrinterType ) ).Cast<PrinterType>().Select( x => x.ToString() ) );

			if( String.IsNullOrEmpty( sPrinterType ) )
			{

				throw new TemplateFormatException( $"Отсутствует обязательный атрибут «тип принтера» (/template/description/printer/@type). Допустимые значения: {allowedPrinterTypes}" );
			}

			// Matching ignores case, and Enum.TryParse also accepts numeric strings.
			if( !Enum.TryParse( sPrinterType, true, out _printerType ) )
			{
				throw new TemplateFormatException( $"Неизвестный тип принтера: {sPrinterType}. Допустимые значения: {allowedPrinterTypes}" );

			}

			var sPrinterLanguage = (string)description.Element( ns + "printer" )?.Attribute( "language" );

			if( String.IsNullOrEmpty( sPrinterLanguage ) )
			{
				// Without a language attribute the default for the printer type is used; a type
				// with no entry in DefaultPrinterLanguages makes the indexer throw
				// KeyNotFoundException.
				_printerLanguage = Consts.TemplateCompiler.DefaultPrinterLanguages[_printerType];
			}
			else if( !Enum.TryParse( sPrinterLanguage, true, out _printerLanguage ) )
			{

				string allowed = String.Join( ", ", Enum.GetValues( typeof( PrinterLanguage ) ).Cast<PrinterLanguage>().Select( x => x.ToString() ) );

				throw new TemplateFormatException( $"Неизвестный тип языка: {sPrinterLanguage}. Допустимые значения: {allowed}" );

			}

			// The fallback name differs from the first only in its first character, so either
			// spelling is read; the first one wins when both are present.
			_сomment = (string)description.Element( ns + "comment" ) ?? (string)description.Element( ns + "сomment" );
			_author = (string)description.Element( ns + "author" );

			var properties = description.Element( ns + "properties" );

			if( properties != null )
			{
				foreach( var add in properties.Elements( ns + "add" ) )
				{
					var key = (string)add.Attribute( "key" );
					var value = (string)add.Attribute( "value" );

					if( String.IsNullOrEmpty( key ) || String.IsNullOrEmpty( value ) )
						throw new TemplateFormatException( "Для свойства шаблона (/template/description/properties/add) должны быть указаны атрибуты key и value." );

					// Both attributes must be non-empty; a later add with the same key overwrites
					// the earlier value.
					_properties[key] = value;
				}
			}
		}

		/// <summary>
		/// Writes template.cs with two classes: a template class whose Render comes from _data and
		/// whose other members are the script, and a description class whose constructor assigns
		/// the parsed metadata and whose CreateTemplate builds the template class.
		/// </summary>
		private void GenerateCodeFile()
		{
			using( var writer = new StreamWriter( _codefile, false, new System.Text.UTF8Encoding( false ) ) )
			{
				writer.WriteLine( "using System;" );
				writer.WriteLine( "using System.Collections.Generic;" );
				writer.WriteLine( "using System.Linq;" );
				writer.WriteLine( "using System.Text;" );
				writer.WriteLine( "using System.Text.RegularExpressions;" );
				writer.WriteLine( "using BraroLin.TeldeLin.Common.MobilePrinting.Templates;" );
				writer.WriteLine();

				writer.WriteLine( "namespace {0}", Consts.TemplateCompiler.GeneratedNamespace );
				writer.WriteLine( "{" );
				writer.WriteLine( "\tpublic class {0} : {1}", _className, Consts.TemplateCompiler.TemplateBaseClass );
				writer.WriteLine( "\t{" );
				// CreateTemplate passes itself as the description argument, which ties the two
				// generated classes together.
				writer.WriteLine( "\t\tpublic {0}( IDictionary<string, object> fields, {1} description )", _className, _descriptionClassName );
				writer.WriteLine( "\t\t\t: base( fields, description )" );
				writer.WriteLine( "\t\t{" );
				writer.WriteLine( "\t\t}" );
				writer.WriteLine();
				writer.WriteLine( "\t\tprotected override void Render()" );
				writer.WriteLine( "\t\t{" );

				// Single pass over the data: in Text a lone '{' switches to Code, and in Code a
				// lone '}' switches back; the switching brace itself is never written. A doubled
				// brace is skipped by one and written once. Example: "Qty {{ {Count}" yields
				// Append with the text "Qty { ", then AppendData( ( Count ) ).
				var dataChars = _data.ToArray();
				var blockType = BlockType.Text;
				bool insideBlock = false;

				for( var i = 0; i < dataChars.Length; i++ )
				{
					var newBlockType = blockType;

					if( blockType == BlockType.Text )
					{
						if( dataChars[i] == '{' )
						{
							if( i + 1 >= dataChars.Length || dataChars[i + 1] != '{' )
							{
								// {
								newBlockType = BlockType.Code;
							}
							else
							{
								// {{
								i++;
							}
						}
					}
					else if( blockType == BlockType.Code )
					{
						if( dataChars[i] == '}' )
						{
							if( i + 1 >= dataChars.Length || dataChars[i + 1] != '}' )
							{
								// }
								newBlockType = BlockType.Text;
							}
							else
							{
								// }}
								i++;
							}
						}
					}

					bool blockTypeChanged = newBlockType != blockType;

					// On a mode switch the open call is closed. Calls open only on the next
					// written character, so an empty "{}" emits nothing.
					if( blockTypeChanged )
					{
						if( insideBlock )
						{
							if( blockType == BlockType.Text )
							{
								writer.WriteLine( "\" );" );
							}
							else if( blockType == BlockType.Code )
							{
								writer.WriteLine( " ) );" );
							}

							insideBlock = false;
						}

						blockType = newBlockType;
					}
					else
					{
						if( !insideBlock )
						{
							if( blockType == BlockType.Text )
							{
								// #line hidden keeps the Append calls from mapping to template
								// lines, while Code blocks map to _dataLineNumber so compiler
								// errors point into the template file.
								writer.WriteLine( "#line default" );
								writer.WriteLine( "#line hidden" );
								writer.Write( "\t\t\tAppend( \"" );
							}
							else if( blockType == BlockType.Code )
							{
								writer.WriteLine( "#line {0} \"{1}\"", _dataLineNumber, _filename );
								writer.Write( "\t\t\tAppendData( ( " );
							}

							insideBlock = true;
						}

						string ch;

						if( blockType == BlockType.Text )
						{
							// A line feed becomes a CR LF escape pair (XML parsing has already
							// turned line ends into LF); every other character is escaped through
							// ToCharLiteral.
							if( dataChars[i] == '\x000A' )
								ch = "\\r\\n";
							else
								ch = SharpTools.ToCharLiteral( dataChars[i] );
						}
						else
						{
							// Code characters are copied raw, so the expression compiles as
							// written.
							ch = dataChars[i].ToString();
						}

						writer.Write( ch );

					}

					// Counted in both modes so the next #line directive matches the template's
					// line.
					if( dataChars[i] == '\x000A' )
						_dataLineNumber++;
				}

				// Closes a call still open at the end, so an unterminated '{' still yields a
				// complete AppendData call.
				if( insideBlock )
				{
					if( blockType == BlockType.Text )
					{
						writer.WriteLine( "\" );" );
					}
					else if( blockType == BlockType.Code )
					{
						writer.WriteLine( " ) );" );
					}

					insideBlock = false;
				}

				writer.WriteLine( "#line default" );
				writer.WriteLine( "\t\t}" );

				// The script lands inside the template class after Render, so it can declare
				// members that the data expressions use.
				if( !String.IsNullOrEmpty( _script ) )
				{
					writer.WriteLine();
					writer.WriteLine( "#line {0} \"{1}\"", _scriptLineNumber, _filename );
					writer.WriteLine( _script );
					writer.WriteLine( "#line default" );
					writer.WriteLine();
				}

				writer.WriteLine( "\t}" );
				writer.WriteLine();

				writer.WriteLine( "\tpublic class {0} : {1}", _descriptionClassName, Consts.TemplateCompiler.DescriptionBaseClass );
				writer.WriteLine( "\t{" );
				writer.WriteLine( "\t\tpublic {0}( TemplateSourceProperties sourceProperties )", _descriptionClassName );
				writer.WriteLine( "\t\t\t: base( sourceProperties )" );
				writer.WriteLine( "\t\t{" );

				writer.WriteLine( "\t\t\tId = \"{0}\";", SharpTools.ToStringLiteral( _id, false ) );
				writer.WriteLine( "\t\t\tName = \"{0}\";", SharpTools.ToStringLiteral( _name, false ) );

				// An all-digit encoding is emitted as a number and selects the code-page overload,
				// e.g. GetEncoding( 1252 ); any other value is emitted through ToStringLiteral and
				// selects the name overload.
				writer.WriteLine( "\t\t\tEncoding = System.Text.Encoding.GetEncoding( {0} );", Regex.IsMatch( _encoding, @"^\d+$" ) ? _encoding : SharpTools.ToStringLiteral( _encoding, true ) );
				// Invariant culture keeps the decimal separator a dot, so 57.5 is never emitted as
				// 57,5 under a comma-decimal culture.
				writer.WriteLine( "\t\t\tWidth = {0};", _width.ToString( CultureInfo.InvariantCulture ) );
				writer.WriteLine( "\t\t\tHeight = {0};", _height.ToString( CultureInfo.InvariantCulture ) );
				writer.WriteLine( "\t\t\tUnit = MeasureUnit.{0};", _unit );
				writer.WriteLine( "\t\t\tPrinterType = PrinterType.{0};", _printerType );
				writer.WriteLine( "\t\t\tPrinterLanguage = PrinterLanguage.{0};", _printerLanguage );

				writer.WriteLine( "\t\t\tComment = \"{0}\";", SharpTools.ToStringLiteral( _сomment, false ) );
				writer.WriteLine( "\t\t\tAuthor = \"{0}\";", SharpTools.ToStringLiteral( _author, false ) );

				if( !String.IsNullOrEmpty( _locale ) )
				{
					// Same digit rule as Encoding: a number selects the CultureInfo constructor
					// that takes an integer identifier.
					writer.WriteLine( "\t\t\tLocale = new System.Globalization.CultureInfo( {0} );", Regex.IsMatch( _locale, @"^\d+$" ) ? _locale : SharpTools.ToStringLiteral( _locale, true ) );
				}

				foreach( var prop in _properties )
				{
					writer.WriteLine( "\t\t\tProperties[\"{0}\"] = \"{1}\";", SharpTools.ToStringLiteral( prop.Key, false ), SharpTools.ToStringLiteral( prop.Value, false ) );
				}

				writer.WriteLine( "\t\t}" );
				writer.WriteLine();
				writer.WriteLine( "\t\tpublic override TemplateBase CreateTemplate( IDictionary<string, object> fields )" );
				writer.WriteLine( "\t\t{" );
				writer.WriteLine( "\t\t\treturn new {0}( fields, this );", _className );
				writer.WriteLine( "\t\t}" );
				writer.WriteLine( "\t}" );

				writer.WriteLine( "}" );
			}
		}

		/// <summary>
		/// Compiles template.cs with the C# provider set to CompilerVersion v4.0 and returns the
		/// loaded assembly, or throws TemplateFormatException when the compiler reports errors.
		/// </summary>
		private Assembly GenerateAssembly()
		{
			var ccSettings = new Dictionary<string, string>();
			ccSettings["CompilerVersion"] = "v4.0";
			CodeDomProvider cc = CodeDomProvider.CreateProvider( "CSharp", ccSettings );

			CompilerParameters cp = new CompilerParameters();
			cp.GenerateInMemory = true;
			cp.TreatWarningsAsErrors = false;
			// Debug information is produced only in debug mode, matching the #line directives so
			// debugging points into the template file.
			cp.IncludeDebugInformation = _debug;
			cp.ReferencedAssemblies.AddRange( Consts.TemplateCompiler.Assemblies );

			// Для доступа к классу TemplateBase
			cp.ReferencedAssemblies.Add( typeof( TemplateBase ).Assembly.Location );

			// Sharing _tempFiles puts the compiler's intermediates under _tempDir with the same
			// keep-or-delete rule.
			cp.TempFiles = _tempFiles;

			CompilerResults cr = cc.CompileAssemblyFromFile( cp, new string[] { _codefile } );

			// Every entry is logged, warnings included; only real errors abort, and the exception
			// text uses the first entry in the list.
			foreach( CompilerError ce in cr.Errors )
			{
				_log.WarnFormat( "Ошибка компиляции формата: {0}", ce.ToString() );
			}

			if( cr.Errors.HasErrors )
			{
				throw new TemplateFormatException( "Ошибка компиляции формата: " + cr.Errors.Cast<CompilerError>().First().ToString() );
			}

			return cr.CompiledAssembly;
		}

		private void ParseCData( XElement element, out string text, out int lineNumber )
		{
			if( element == null )
			{
				text = null;
				lineNumber = 0;
				return;
			}

			var cdataSections = (from node in element.DescendantNodes() select node as XCData).Where( x => x != null ).ToList();

			if( cdataSections.Any() )
			{
				if( cdataSections.Count() > 1 )
					throw new TemplateFormatException( "Больше одного блока CDATA не поддерживается. Если данная функция необходима, напишите нам в техподдержку: support@vendor.example." );

				text = cdataSections.First().Value;
				// The line of the CDATA node itself, so #line numbering counts from the line that
				// opens the CDATA section.
				lineNumber = ( (IXmlLineInfo)cdataSections.First() ).LineNumber;
			}
			else
			{
				text = (string)element;
				lineNumber = ( (IXmlLineInfo)element ).LineNumber;
			}
		}
	}
}
