/*
 * Declares the cuckoo controller, which is set up from a content set payload and has a call to
 * assign a new colour.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo
{
    public interface ICuckooController : IController<ICuckooView>
    {
        void SetupUpCuckoo(IContentSetPayload contentSetPayload);
        void AssignNewColor();
    }
}
