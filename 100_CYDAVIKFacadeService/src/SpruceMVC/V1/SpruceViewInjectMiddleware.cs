/*
 * For each view, walks its type and every base type, reflecting over declared fields and writable
 * properties. A member is set only when it has InjectReferenceAttribute, its type is one the
 * facade service calls a facade, the referenced object is found and the service returns a facade;
 * otherwise it keeps its value.
 */
using System.Reflection;
using CYDAVIK.FacadeService.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.FacadeService.SpruceMVC.V1.Core
{
    /// <summary>
    /// Fills a view's [InjectReference] members whose type is a registered facade with the facade
    /// over the object at the reference's path.
    /// </summary>
    public class SpruceViewInjectMiddleware : IUnityViewInjectorMiddleware
    {
        /// <summary>
        /// DeclaredOnly together with the base-type loop visits each type level once, so private
        /// members of base classes are reached and no member is seen twice.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        [Inject]
        private IFacadeService _facadeService;

        public void Inject(IView view, GameObject root)
        {
            // The walk stops at object, so System.Object itself is never scanned.
            for (var type = view.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Members))
                {
                    var facade = Create(field, field.FieldType, root);
                    if (facade != null)
                    {
                        field.SetValue(view, facade);
                    }
                }
                foreach (var property in type.GetProperties(Members))
                {
                    // Read-only properties are skipped before their attribute is looked at.
                    var facade = property.CanWrite ? Create(property, property.PropertyType, root) : null;
                    if (facade != null)
                    {
                        property.SetValue(view, facade);
                    }
                }
            }
        }

        private object Create(MemberInfo member, System.Type type, GameObject root)
        {
            var reference = member.GetCustomAttribute<InjectReferenceAttribute>();
            if (reference == null || !_facadeService.IsFacade(type))
            {
                return null;
            }
            // An empty or null path means the root itself; otherwise Transform.Find resolves a
            // child path below the root, and a missing child leaves the member unset.
            var target = string.IsNullOrEmpty(reference.Path) ? root.transform : root.transform.Find(reference.Path);
            // A null result from the facade service also leaves the member as it was, because
            // Inject only assigns non-null values.
            return target == null ? null : _facadeService.Create(type, target.gameObject);
        }
    }
}
