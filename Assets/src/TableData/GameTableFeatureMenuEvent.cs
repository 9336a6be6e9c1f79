/*
 * Pairs a FeatureTypes value with an optional flag as an IGameTableEvent; the flag is null unless
 * passed.
 */
using System;

namespace Assets.TableData
{
  public class GameTableFeatureMenuEvent : IGameTableEvent<FeatureTypes>
  {
    public GameTableFeatureMenuEvent(FeatureTypes type, bool? value = null)
    {
      Type = type;
      Value = value;
    }

    public FeatureTypes Type { get; set; }
    public bool? Value { get; set; }
  }
}
