/*
 * Defines named phases whose hint is either fixed text or a function that is evaluated on each
 * read. It also defines a collection that keys phases by name, each paired with an optional extra
 * condition delegate. Add rejects a null or empty name, and the dictionary throws on a second
 * phase with the same name.
 */
using System;
using System.Collections.Generic;

namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
  /// <summary>
  /// Этап работы с формой: имя и подсказка пользователю (постоянная или вычисляемая).
  /// </summary>
  public sealed class Phase
  {
    /// <summary>
    /// Этап, на котором контрол доступен всегда.
    /// </summary>
    public static readonly Phase AnyPhase = new Phase("AnyPhase", string.Empty);

    private Func<string> _hint;

    /// <summary>
    /// The fixed text is captured in a closure, so both constructors store the hint the same way.
    /// </summary>
    public Phase(string name, string hint)
      : this(name, () => hint)
    {
    }

    public Phase(string name, Func<string> hint)
    {
      Name = name;
      _hint = hint;
    }

    public string Name { get; private set; }

    /// <summary>
    /// Подсказка; присвоенный текст заменяет вычисляемую подсказку.
    /// </summary>
    public string Hint
    {
      // A null delegate yields a null hint. Otherwise the function runs on every read, so a
      // computed hint can change from one read to the next.
      get { return _hint != null ? _hint() : null; }
      set { _hint = () => value; }
    }

    public override string ToString()
    {
      return Name;
    }
  }

  public sealed class PhaseCollection
  {
    public void Add(Phase phase)
    {
      Add(phase, null);
    }

    public void Add(Phase phase, Func<bool> extraCondition)
    {
      if (string.IsNullOrEmpty(phase.Name))
      {
        throw new ArgumentException("Поле Name этапа пусто!", "phase");
      }

      _phases.Add(phase.Name, new PhaseWithExtraCondition {Phase = phase, ExtraCondition = extraCondition});
    }

    public PhaseWithExtraCondition this[string name]
    {
      // An unknown name throws KeyNotFoundException, so check with Contains first.
      get { return _phases[name]; }
    }

    public bool Contains(Phase phase)
    {
      return _phases.ContainsKey(phase.Name);
    }

    private readonly Dictionary<string, PhaseWithExtraCondition> _phases = new Dictionary<string, PhaseWithExtraCondition>();
  }

  public sealed class PhaseWithExtraCondition
  {
    public Phase Phase { get; set; }
    public Func<bool> ExtraCondition { get; set; }
  }
}
