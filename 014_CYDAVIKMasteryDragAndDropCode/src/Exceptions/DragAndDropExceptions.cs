/*
 * Exception types for the drag-and-drop code. Each builds its message from a constant format
 * string plus the names or types given to its constructor. Several messages wrap values in Unity
 * rich-text color tags so they stand out in the console. TweenTo, the data checks in the drag item
 * and drop zone bases, and BinDropZone's OnInit throw some of them. The others carry messages
 * about the DragAndDropService, its schema and its registration steps.
 */
using System;

namespace CYDAVIK.Mastery.DragAndDrop.Code.Exceptions
{
    /// <summary>
    /// Thrown by TweenTo when its target is null; the item's name fills the message.
    /// </summary>
    public class DragAndDropNullTweenTargetException : Exception
    {
        private const string ExceptionMessage =
            "A null reference was passed to TweenTo for DragItem <color=lime>{0}</color>";

        public DragAndDropNullTweenTargetException(String dragItemName) 
            : base(String.Format(ExceptionMessage, dragItemName))
        {
            
        }
    }
    /// <summary>
    /// Carries the name of the function that was called without a registered schema.
    /// </summary>
    public class DragAndDropServiceNullSchemaException : Exception
    {
        private const string ExceptionMessage =
            "Function <color=lime>{0}</color> was attemped to be called from the DragAndDropService without a registered Schema. Did you call <color=lime>RegisterDragAndDropSchema</color>?";

        public DragAndDropServiceNullSchemaException(String functionName) 
            : base(String.Format(ExceptionMessage, functionName))
        {
            
        }
    }
    
    /// <summary>
    /// Takes no arguments; the fixed message covers registering or unregistering null drag items.
    /// </summary>
    public class DragAndDropServiceNullDragItemRegistrationException : Exception
    {
        private const string ExceptionMessage =
            "(A) null DragItem(s) was attemped to be Registered to or Unregistered from the DragAndDropService. Double check your Registration/Unregistration step.";

        public DragAndDropServiceNullDragItemRegistrationException() : base(ExceptionMessage)
        {
            
        }
    }
    
    /// <summary>
    /// Formats the given name into a message about unregistering something that was never
    /// registered.
    /// </summary>
    public class DragAndDropServiceDragItemUnregistrationException : Exception
    {
        private const string ExceptionMessage =
            "A DropZone <color=lime>{0}</color> was attemped to be Unregistered from the DragAndDropService, but it wasn't registered first. Did you attempt to unregister it twice?";

        public DragAndDropServiceDragItemUnregistrationException(String dropZoneName) 
            : base(String.Format(ExceptionMessage, dropZoneName))
        {
            
        }
    }
    
    /// <summary>
    /// Same message shape, for a drop zone unregistered without prior registration.
    /// </summary>
    public class DragAndDropServiceDropZoneUnregistrationException : Exception
    {
        private const string ExceptionMessage =
            "A DropZone <color=lime>{0}</color> was attemped to be Unregistered from the DragAndDropService, but it wasn't registered first. Did you attempt to unregister it twice?";

        public DragAndDropServiceDropZoneUnregistrationException(String dropZoneName) 
            : base(String.Format(ExceptionMessage, dropZoneName))
        {
            
        }
    }
    
    /// <summary>
    /// Parameterless; its fixed message is about null drop zones during unregistration.
    /// </summary>
    public class DragAndDropServiceDropZoneNullRegistrationException : Exception
    {
        private const string ExceptionMessage =
            "(A) null DropZone(s) was attemped to be Unregistered from the DragAndDropService";

        public DragAndDropServiceDropZoneNullRegistrationException() : base(ExceptionMessage)
        {
            
        }
    }

    /// <summary>
    /// Formats the schema Type, which String.Format renders through Type.ToString as its full name.
    /// </summary>
    public class DragAndDropInvalidSchemaTypeException : Exception
    {
        private const string ExceptionMessage =
            "There was an error creating DragAndDropSchema instance of type {0}. Double check your typing";

        public DragAndDropInvalidSchemaTypeException(Type schemaType) 
            : base(String.Format(ExceptionMessage, schemaType))
        {
            
        }
    }

    /// <summary>
    /// For a schema type that is abstract or an interface.
    /// </summary>
    public class DragAndDropInvalidSchemaTypeInheritanceException : Exception
    {
        private const string ExceptionMessage =
            "Can't register a DragAndDropSchema type <color=lime>{0}</color> that is abstract or an interface";

        public DragAndDropInvalidSchemaTypeInheritanceException(Type schemaType) 
            : base(String.Format(ExceptionMessage, schemaType))
        {
            
        }
    }
    
    /// <summary>
    /// Formats a GameObject name into a message about multiple components present before
    /// registration.
    /// </summary>
    public class DragAndDropDragItemMultiComponentRegistrationException : Exception
    {
        private const string ExceptionMessage =
            "GameObject <color=lime>{0}</color> can't have multiple DragItem components on them before being registered";

        public DragAndDropDragItemMultiComponentRegistrationException(String gameObjectName) 
            : base(String.Format(ExceptionMessage, gameObjectName))
        {
            
        }
    }

    /// <summary>
    /// Formats a GameObject name into a message about registering the same object twice at once.
    /// </summary>
    public class DragAndDropDragItemMultiRegistrationException : Exception
    {
        private const string ExceptionMessage =
            "GameObject <color=lime>{0}</color> can't be registered to the DragAndDropService twice at the same time";

        public DragAndDropDragItemMultiRegistrationException(String gameObjectName) 
            : base(String.Format(ExceptionMessage, gameObjectName))
        {
            
        }
    }
    
    /// <summary>
    /// Takes the object name, the existing type and the new type, filling placeholders 0, 1 and 2
    /// in that order.
    /// </summary>
    public class DragAndDropDragItemTypeMismatchRegistrationException : Exception
    {
        private const string ExceptionMessage =
            "GameObject <color=lime>{0}</color> already has a DragItem type <color=lime>{1}</color> on it (trying to add <color=lime>{2}</color>)";

        public DragAndDropDragItemTypeMismatchRegistrationException(String gameObjectName, Type existingDragItemType, Type newDragItemType) 
            : base(String.Format(ExceptionMessage, gameObjectName, existingDragItemType, newDragItemType))
        {
            
        }
    }

    /// <summary>
    /// Formats a drag item type that is abstract or an interface.
    /// </summary>
    public class DragAndDropDragItemInvalidInheritanceException : Exception
    {
        private const string ExceptionMessage =
            "Can't register a DragItem type <color=lime>{0}</color> that is abstract or an interface";

        public DragAndDropDragItemInvalidInheritanceException(Type dragItemType) 
            : base(String.Format(ExceptionMessage, dragItemType))
        {
            
        }
    }
    
    /// <summary>
    /// Parameterless; fixed message about a null GameObject during drag item registration.
    /// </summary>
    public class DragAndDropDragItemNullGameObjectException : Exception
    {
        private const string ExceptionMessage =
            "Can't register (a) DragItem(s) on a null GameObject(s)";

        public DragAndDropDragItemNullGameObjectException() 
            : base(ExceptionMessage)
        {
            
        }
    }
    
    /// <summary>
    /// Fixed message: the answers list must be null or as long as the drag item list.
    /// </summary>
    public class DragAndDropDragItemListAnswerMismatchException : Exception
    {
        private const string ExceptionMessage =
            "Can't register a list of DragItems without an equally sized list of dragAnswers (or a null list)";

        public DragAndDropDragItemListAnswerMismatchException() 
            : base(ExceptionMessage)
        {
            
        }
    }

    /// <summary>
    /// Formats a GameObject name into a message about multiple components on one object.
    /// </summary>
    public class DragAndDropDropZoneMultiComponentRegistrationException : Exception
    {
        private const string ExceptionMessage =
            "GameObject <color=lime>{0}</color> can't have multiple DragItem components on them before being registered";

        public DragAndDropDropZoneMultiComponentRegistrationException(String gameObjectName) 
            : base(String.Format(ExceptionMessage, gameObjectName))
        {
            
        }
    }

    /// <summary>
    /// Same message shape as the drag item double-registration exception, for drop zones.
    /// </summary>
    public class DragAndDropDropZoneMultiRegistrationException : Exception
    {
        private const string ExceptionMessage =
            "GameObject <color=lime>{0}</color> can't be registered to the DragAndDropService twice at the same time";

        public DragAndDropDropZoneMultiRegistrationException(String gameObjectName) 
            : base(String.Format(ExceptionMessage, gameObjectName))
        {
            
        }
    }

    /// <summary>
    /// Argument order matches the placeholders: name, existing type, new type.
    /// </summary>
    public class DragAndDropDropZoneTypeMismatchRegistrationException : Exception
    {
        private const string ExceptionMessage =
            "GameObject <color=lime>{0}</color> already has a DropZone type <color=lime>{1}</color> on it (trying to add <color=lime>{2}</color>)";

        public DragAndDropDropZoneTypeMismatchRegistrationException(String gameObjectName, Type existingDropZoneType, Type newDropZoneType) 
            : base(String.Format(ExceptionMessage, gameObjectName, existingDropZoneType, newDropZoneType))
        {
            
        }
    }

    /// <summary>
    /// Parameterless; fixed message about a null GameObject during drop zone registration.
    /// </summary>
    public class DragAndDropDropZoneNullGameObjectException : Exception
    {
        private const string ExceptionMessage =
            "Can't register (a) DropZone(s) on a null GameObject(s)";

        public DragAndDropDropZoneNullGameObjectException() 
            : base(ExceptionMessage)
        {
            
        }
    }

    /// <summary>
    /// Formats a drop zone type that is abstract or an interface.
    /// </summary>
    public class DragAndDropDropZoneInvalidInheritanceException : Exception
    {
        private const string ExceptionMessage =
            "Can't register a DropZone type <color=lime>{0}</color> that is abstract or an interface";

        public DragAndDropDropZoneInvalidInheritanceException(Type dropZoneType) 
            : base(String.Format(ExceptionMessage, dropZoneType))
        {
            
        }
    }
    
    /// <summary>
    /// Fixed message: a drop transform list must be null or as long as the drop zone list.
    /// </summary>
    public class DragAndDropDragItemListDropTransformMismatchException : Exception
    {
        private const string ExceptionMessage =
            "Can't register a list of DropZone without an equally sized list of dropTransforms (or a null list)";

        public DragAndDropDragItemListDropTransformMismatchException() 
            : base(ExceptionMessage)
        {
            
        }
    }

    /// <summary>
    /// Thrown by DropZoneDataCheck when the zone holds no data.
    /// </summary>
    public class NullDropZoneDataException : Exception
    {
        private const string ExceptionMessage =
            "Can't recast a null pointer to a different datatype " +
            " While registering the DropZone with the DragAndDropService";

        public NullDropZoneDataException() 
            : base(ExceptionMessage)
        {
            
        }
    }
    
    /// <summary>
    /// The constructor arguments are reordered for the message, and forType (the zone's own class)
    /// goes last. Example: BinDropZone initialised with null data gets a plain DropZoneData. Its
    /// check then builds this exception from (BinDropZone, DropZoneData, BinDropZoneData), and the
    /// message names DropZoneData, then BinDropZoneData, then BinDropZone, each with its namespace.
    /// </summary>
    public class DropZoneDataTypeMismatchException : Exception
    {
        private const string ExceptionMessage =
            "Can't recast the DropZoneData {0} provided to an incompatible datatype {1} While registering the DropZone with the DragAndDropService for Type {2}";

        public DropZoneDataTypeMismatchException(Type forType, Type fromType, Type toType) 
            : base(String.Format(ExceptionMessage, fromType, toType, forType))
        {
            
        }
    }

    /// <summary>
    /// Thrown by DragItemDataCheck when the item holds no data.
    /// </summary>
    public class NullDragItemDataException : Exception
    {
        private const string ExceptionMessage =
            "Can't recast a null pointer to a different datatype while registering the DragItem with the DragAndDropService";

        public NullDragItemDataException() 
            : base(ExceptionMessage)
        {
            
        }
    }
    
    /// <summary>
    /// Same reordering as the drop zone version: fromType and toType fill the first two
    /// placeholders, and forType, the item's class, fills the third.
    /// </summary>
    public class DragItemDataTypeMismatchException : Exception
    {
        private const string ExceptionMessage =
            "Can't recast the DragItem Data {0} provided to an incompatible datatype {1} While registering the DragItem with the DragAndDropService for type {2}";

        public DragItemDataTypeMismatchException(Type forType, Type fromType, Type toType) 
            : base(String.Format(ExceptionMessage, fromType, toType, forType))
        {
            
        }
    }

    /// <summary>
    /// Thrown by BinDropZone.OnInit when AttachmentPoints is null; an empty array does not throw.
    /// </summary>
    public class BinDropZoneInitException : Exception
    {
        private const string ExceptionMessage =
            "DragAndDropService Can't initialize BinDropZone {0} no attachment points wer provided ";

        public BinDropZoneInitException(String binDropZoneName) 
            : base(String.Format(ExceptionMessage, binDropZoneName))
        {
            
        }
    }
}
