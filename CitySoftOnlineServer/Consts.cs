/*
 * Holds the server's fixed values, grouped by area in nested static classes. Every value is a
 * static readonly field set once when its class is first used. The two lookup tables near the end
 * map unit names and printer types to template enums.
 */
using System;
using System.Text;
using System.Collections.Generic;
using BraroLin.TeldeLin.Common.MobilePrinting.Templates;

namespace BraroLin.IxbeNiaOnline.Server
{
  internal static class Consts
  {
    internal static readonly string AppName = "CitySoftOnline";


    /// <summary>
    /// Minus one millisecond is the same value as Timeout.InfiniteTimeSpan, which .NET timers and
    /// wait methods treat as "no timeout".
    /// </summary>
    internal static readonly TimeSpan InfiniteTimeSpan = TimeSpan.FromMilliseconds(-1);
    internal static readonly TimeSpan LogFlushInterval = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Задержка перед сохранением данных.
    /// </summary>
    internal static readonly TimeSpan? SaveDataDelay = null;


    internal static class OneEs
    {
      internal static readonly string SuccessMessage = "OK";
      /// <summary>
      /// Holds Guid.Empty in the default hyphenated 36-character text form, so it compares only
      /// against identifiers written in that same form.
      /// </summary>
      internal static readonly string EmptyReference = Guid.Empty.ToString();
      internal static readonly string DocumentTypePrefix = "Документ.";

      internal static readonly int BarcodesPageSize = 4096;
    }


    internal static class WebService
    {
      internal static readonly TimeSpan MaxWaitLimit = TimeSpan.FromMinutes(1);
    }


    internal static class Settings
    {
      internal static readonly string ServerConfigName = "Server.config";
    }


    internal static class RecurrentOperations
    {
      internal static readonly TimeSpan FailedRetryTimeout = TimeSpan.FromSeconds(5);
      internal static readonly TimeSpan MinDelay = TimeSpan.FromMilliseconds(50);
      internal static readonly TimeSpan MaxDelay = TimeSpan.FromMinutes(5);
    }


    internal static class DemoMode
    {
      internal static readonly int MaxLines = 3;
    }


    internal static class TemplateCompiler
    {
      internal static readonly string TemplateNamespace = "http://dorromex.ru/citysoft/schemas/PrintingTemplate.xsd";
      internal static readonly string GeneratedNamespace = "GeneratedCode";
      internal static readonly string TemplateBaseClass = "PriceTagTemplateBase";
      internal static readonly string DescriptionBaseClass = "TemplateDescriptionBase";
      internal static readonly string TemplateFileExt = "*.xml";
      internal static readonly string[] Assemblies = new[] { "mscorlib.dll", "System.dll", "System.Core.dll", "System.Data.dll", "System.Xml.dll", "System.Xml.Linq.dll" };
      /// <summary>
      /// Keys are matched with CurrentCultureIgnoreCase, so "MM" and "Cm" also resolve. Both "in"
      /// and "inch" give Inch, and any other unit name is not in the table.
      /// </summary>
      internal static readonly Dictionary<string, MeasureUnit> Units = new Dictionary<string, MeasureUnit>(StringComparer.CurrentCultureIgnoreCase)
      {
        { "cm", MeasureUnit.Centimeter },
        { "mm", MeasureUnit.Millimeter },
        { "inch", MeasureUnit.Inch },
        { "in", MeasureUnit.Inch },
      };
      /// <summary>
      /// Only Zebra and Tsc have entries, so reading any other PrinterType through the indexer
      /// throws KeyNotFoundException; TryGetValue avoids that.
      /// </summary>
      internal static readonly Dictionary<PrinterType, PrinterLanguage> DefaultPrinterLanguages = new Dictionary<PrinterType, PrinterLanguage> { { PrinterType.Zebra, PrinterLanguage.Zpl }, { PrinterType.Tsc, PrinterLanguage.Tspl }, };
    }


    internal static class PasswordHash
    {
      internal static readonly int SaltLength = 32;
      internal static readonly string HashAlg = "PBKDF2";
      internal static readonly Encoding Encoding = Encoding.UTF8;
    }

    internal static class WeightMask
    {
      internal static readonly string GroupCode = "code";
      internal static readonly string GroupWeight = "weight";
      internal static readonly string GroupQty = "qty";
      internal static readonly string GroupNode = "node";
    }
  }
}
