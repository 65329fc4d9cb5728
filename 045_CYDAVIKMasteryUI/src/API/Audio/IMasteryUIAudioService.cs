/*
 * Defines a service that loads its UI sound configs once and then plays them by id.
 */
using CYDAVIK.AudioService;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.MasteryUI.API.Audio
{
    public interface IMasteryUIAudioService
    {
        UniTask Initialize();
        
        SoundPlayInstance Play(string audioId);
    }
}
