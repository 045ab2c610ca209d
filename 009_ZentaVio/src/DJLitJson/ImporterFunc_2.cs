/*
 * Generic delegate converting a TJson input into a TValue result.
 */
namespace DJLitJson
{
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
