/*
 * Delegate mapping one string value to another string.
 */
namespace ZentaVio.NORTALIN
{
    public delegate string JsonStringCallback(string value);
}
