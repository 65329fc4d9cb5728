/*
 * Supplies the light and dark textures the boombox view swaps.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Boombox
{
   public class BoomboxMaterials : MonoBehaviour
   {
       public Texture LightTexture;
       public Texture DarkTexture;
   }
}
