/*
 * Option kinds and spawn orderings, stored as bytes; ManipulativeSpawnOrder is passed to
 * AllItemsCreatedArrangeThem.
 */
namespace CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates
{
    public enum ManipulativeType : byte
    {
        Blurt,
        TextTile,
        Image,
    }
    
    public enum ManipulativeSpawnOrder : byte
    {
        Random,
        Specific
    }
}
