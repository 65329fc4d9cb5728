/*
 * Declares an asynchronous UniTask callback returning a bool that decides whether a section
 * replays.
 */
using Cysharp.Threading.Tasks;

namespace CYDAVIK.Core.TimelineTools.Handlers {
    public delegate UniTask<bool> ShouldReplaySectionDelegate();
}
