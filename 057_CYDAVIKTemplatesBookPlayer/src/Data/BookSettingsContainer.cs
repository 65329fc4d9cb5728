/*
 * Holds the current BookSettings so that every consumer sharing this container reads one instance;
 * the property is null until SetBookSettingsContainer is called.
 */
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.Data
{
    public class BookSettingsContainer
    {
        public BookSettings BookSettings { get; private set; }

        public void SetBookSettingsContainer(BookSettings bookSettings)
        {
            BookSettings = bookSettings;
        }
    }
}
