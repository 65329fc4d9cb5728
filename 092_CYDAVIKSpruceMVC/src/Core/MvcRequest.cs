/*
 * A mutable request that MvcFactory and the strategies read; WithModel returns the same instance
 * so setters can be chained.
 */
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.SpruceMVC.Core
{
    public class MvcRequest : IMvcRequest
    {
        public object ControllerCategory { get; set; }
        public object ViewCategory { get; set; }
        public object Model { get; set; }

        public IMvcRequest WithModel(object model)
        {
            Model = model;
            return this;
        }
    }

    public class MvcRequestFactory : IMvcRequestFactory
    {
        public IMvcRequest Create()
        {
            return new MvcRequest();
        }
    }
}
