/*
 * Selects which path-markup icon XSPathButton asks IConPathCreator for.
 */
namespace CyleRix.Components.CustomerTabControl
{
  public enum IConType
  {
    Mobile,
    MobileActive,
    Ellipsis,
    More,
    NewMore,
    Information,
    Column,
    XS,
  }
}
