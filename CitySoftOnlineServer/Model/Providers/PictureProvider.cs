using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  /// <summary>
  /// Картинки номенклатуры: полная картинка из 1С и уменьшенные копии для экрана терминала.
  /// </summary>
  internal class PictureProvider : ProviderBase
  {
    /// <summary>
    /// Largest side in pixels for each derived size. Large is the original data and has no entry;
    /// any other size requested from Get needs one.
    /// </summary>
    static readonly Dictionary<PictureSize, int> MaxSizes = new Dictionary<PictureSize, int>
    {
      { PictureSize.Small, 200 },
      { PictureSize.Preview, 48 },
    };

    IExternalProcessor _processor;
    Settings _settings;
    NomenclatureProvider _nomenclatureProvider;
    Dictionary<Guid, Dictionary<PictureSize, byte[]>> _pictures = new Dictionary<Guid, Dictionary<PictureSize, byte[]>>();

    public PictureProvider(IExternalProcessor processor, Settings settings, NomenclatureProvider nomenclatureProvider)
    {
      _processor = processor;
      _settings = settings;
      _nomenclatureProvider = nomenclatureProvider;
    }

    public override void Synchronize()
    {
      // The new set is built outside the lock and swapped in whole, so readers see either the old
      // set or the new one.
      var pictures = new Dictionary<Guid, Dictionary<PictureSize, byte[]>>();
      foreach (var nomenclature in _nomenclatureProvider.GetAll())
      {
        var data = _processor.GetNomenclaturePicture(nomenclature.Reference);
        // Null or empty pictures are not stored, so Get returns null for them.
        if (data != null && data.Length > 0)
        {
          pictures[nomenclature.Id] = new Dictionary<PictureSize, byte[]> { { PictureSize.Large, data } };
        }
      }
      Log.DebugFormat("Картинки номенклатуры: загружено {0}", pictures.Count);
      lock (this)
      {
        _pictures = pictures;
      }
    }

    /// <summary>
    /// Картинка номенклатуры в заданном размере или <see langword="null"/>, если картинки нет.
    /// </summary>
    public byte[] Get(Nomenclature nomenclature, PictureSize size)
    {
      // The lock also covers resizing and the cache write, because the inner dictionaries change
      // on first request.
      lock (this)
      {
        Dictionary<PictureSize, byte[]> sizes;
        if (nomenclature == null || !_pictures.TryGetValue(nomenclature.Id, out sizes))
        {
          return null;
        }
        byte[] data;
        if (!sizes.TryGetValue(size, out data))
        {
          // Resized copies are cached on first request and discarded at the next Synchronize.
          data = Resize(sizes[PictureSize.Large], MaxSizes[size]);
          sizes[size] = data;
        }
        return data;
      }
    }

    private static byte[] Resize(byte[] data, int maxSize)
    {
      using (var source = Image.FromStream(new MemoryStream(data)))
      {
        // Capped at 1.0 so small images are never enlarged. Example: 800×600 with max 200 gives
        // scale 0.25, so 200×150.
        var scale = Math.Min(1.0, (double)maxSize / Math.Max(source.Width, source.Height));
        // At least 1 px: 2000×10 with max 48 gives a height of 0.24, which becomes 1.
        var width = Math.Max(1, (int)(source.Width * scale));
        var height = Math.Max(1, (int)(source.Height * scale));
        using (var bitmap = new Bitmap(source, width, height))
        using (var stream = new MemoryStream())
        {
          // Output is always JPEG, whatever the source format.
          bitmap.Save(stream, ImageFormat.Jpeg);
          return stream.ToArray();
        }
      }
    }
  }
}
