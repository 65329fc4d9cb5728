/*
 * Plain data holder for an unlock entry with tag, text and image strings.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class UnlockInfo : IUnlockInfo
    {
        public string Tag { get; set; }
        public string Text { get; set; }
        public string Image { get; set; }
    }
}
