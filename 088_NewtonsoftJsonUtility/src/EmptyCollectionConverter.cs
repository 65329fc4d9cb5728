using System.Collections.Generic;

namespace Newtonsoft.Json.Utility {
    /// <summary>
    /// Closes the generic converter over one fixed dictionary type so it can be named without type
    /// arguments.
    /// </summary>
    public class EmptyCollectionConverter : EmptyCollectionConverter<Dictionary<string, object>> // just pick something that's unlikely to be used
    {
    }
}
