using System;

namespace CYDAVIK.SpruceMVC.Unity.Core.Injection
{
    /// <summary>
    /// Fills a view member from the object at Path under the view's root (the root itself when no
    /// path is given): the GameObject, its Transform or its component of the member's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class InjectReferenceAttribute : Attribute
    {
        public InjectReferenceAttribute(string path = null)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
