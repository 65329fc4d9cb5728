/*
 * Renames members to lower snake_case, so "UserId" becomes "user_id".
 */
using Newtonsoft.Json.Serialization;
using System.Text;

namespace CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core
{
    public class SnakeCaseNamingStrategy : NamingStrategy
    {
        protected override string ResolvePropertyName(string name)
        {
            var stringBuilder = new StringBuilder();

            for (var i = 0; i < name.Length; i++)
            {
                // A leading non-letter is dropped, so "_name" becomes "name", and an empty name
                // gives an empty string.
                if (i == 0)
                {
                    if (char.IsLetter(name[i]))
                        stringBuilder.Append(char.ToLowerInvariant(name[i]));

                    continue;
                }

                // Every later capital gets its own underscore, so "HTTPCode" becomes
                // "h_t_t_p_code".
                if (char.IsUpper(name[i]))
                    stringBuilder.Append('_');

                stringBuilder.Append(char.ToLowerInvariant(name[i]));
            }

            return stringBuilder.ToString();
        }
    }
}
