/*
 * Holds two IGameTableEvent classes, one typed by MenuType and one by ActionMenuType; each stores
 * the type and a nullable flag that stays null when the constructor omits it.
 */
using System;

namespace Assets.TableData
{
  public class GameTableMenuEvent : IGameTableEvent<MenuType>
  {
    public GameTableMenuEvent(MenuType type, bool? value = null)
    {
      Type = type;
      Value = value;
    }

    public MenuType Type { get; set; }
    public bool? Value { get; set; }
  }

  public class GameTableActionMenuEvent : IGameTableEvent<ActionMenuType>
  {
    public GameTableActionMenuEvent(ActionMenuType type, bool? value = null)
    {
      Type = type;
      Value = value;
    }

    public ActionMenuType Type { get; set; }
    public bool? Value { get; set; }
  }
}
