using log4net;

namespace BraroLin.IxbeNiaOnline.Server.Model.Providers
{
  /// <summary>
  /// Базовый класс представления данных, загружаемых из 1С.
  /// </summary>
  internal abstract class ProviderBase
  {
    protected ILog Log { get; private set; }

    protected ProviderBase()
    {
      // GetType gives the concrete subclass, so each provider logs under its own type.
      Log = Program.GetLogger(GetType());
    }

    /// <summary>
    /// Загружает данные из 1С, полностью заменяя загруженные ранее.
    /// </summary>
    public abstract void Synchronize();
  }
}
