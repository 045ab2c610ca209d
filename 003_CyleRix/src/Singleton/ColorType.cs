/*
 * Lists the two color themes: Light as the default 0, then Dark as 1.
 */
namespace CyleRix.Singleton
{
    public enum ColorType
    {
        Light,
        Dark
    }
}
