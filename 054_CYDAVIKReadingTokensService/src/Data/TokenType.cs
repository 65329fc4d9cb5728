/*
 * Selects which family of prefab keys a token is loaded from.
 */
namespace CYDAVIK.Reading.TokensService.Data
{
    public enum TokenType
    {
        Legacy,
        Teaching,
        TwoD
    }
}
