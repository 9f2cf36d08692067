using Evmera.Extensions;

namespace Evmera.Communication.Models
{
  /// <summary>
  /// Serializable ad unit: its id and its configuration
  /// </summary>
  internal struct UnitData
  {
    public int adUnitId { get; private set; }
    public string ratio { get; private set; }
    public string size { get; private set; }
    public string graphics { get; private set; }
    public string lighting { get; private set; }
    public string setting { get; private set; }
    public string time { get; private set; }
    public string timePeriod { get; private set; }
    public string[] locations { get; private set; }
    public bool allowInteraction { get; private set; }
    public bool allowAnimation { get; private set; }

    public UnitData(Unit unit)
    {
      var configuration = unit.Configuration;
      adUnitId = unit.Id;
      ratio = configuration.Ratio.ToName();
      size = configuration.Size.ToName();
      graphics = configuration.Graphics;
      lighting = configuration.Lighting.ToName();
      setting = configuration.Setting.ToName();
      time = configuration.Time.ToName();
      timePeriod = configuration.Period.ToName();
      locations = configuration.Locations;
      allowInteraction = configuration.AllowInteraction;
      allowAnimation = configuration.AllowAnimation;
    }
  }
}
