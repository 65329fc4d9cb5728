/*
 * Defines the blurt service's exception types. Each one formats a fixed message template with the
 * offending key, type, error text or colour, and wraps that value in a lime rich-text colour tag
 * so it stands out in the Unity console. The key lookup tables throw the not-found type and the
 * sequence players' Init methods throw the invalid-data type. The remaining types describe
 * asset-load, instantiation and material problems.
 */
using System;

namespace CYDAVIK.Reading.BlurtService.Exceptions
{
    public class BlurtServiceAddressableFailedToLoadException: Exception
    {
        #region Constants
        
        private const string _message = @"Blurt adressable key failed to load - <color=lime>{0}</color>";
        
        #endregion
        
        #region Constructors

        /// <summary>
        /// The message is the template with {0} replaced by the key, so a key Foo ends the message
        /// with &lt;color=lime&gt;Foo&lt;/color&gt;.
        /// </summary>
        public BlurtServiceAddressableFailedToLoadException(string blurtAddressableKey) : base(string.Format(_message, blurtAddressableKey))
        {
        }
        
        #endregion
    }

    public class BlurtServiceBlurtFailedToInstantiateException: Exception
    {
        #region Constants
        
        private const string _message = @"Blurt failed to Instantiate. Addressable Key is - <color=lime>{0}</color>";
        
        #endregion
        
        #region Constructors

        public BlurtServiceBlurtFailedToInstantiateException(string blurtAddressableKey) : base(string.Format(_message, blurtAddressableKey))
        {
        }
        
        #endregion
    }

    public class BlurtServiceAddressableNotFoundException : Exception
    {
        #region Constants
        
        private const string _message = @"Addressable key was not found for blurt type - <color=lime>{0}</color>";
        
        #endregion
        
        #region Constructors

        /// <summary>
        /// Receives the enum value's name as text, for example Random when a lookup is asked for
        /// BlurtType2d.Random or BlurtType3d.Random.
        /// </summary>
        public BlurtServiceAddressableNotFoundException(string blurtType) : base(string.Format(_message, blurtType))
        {
        }
        
        #endregion
    }

    public class BlurtServiceInvalidDataOnSequencePlayer : Exception
    {
        #region Constants

        private const string _message = @"The data for the sequence player was not correct. <color=lime>{0}</color>";
        
        #endregion

        #region Constructors

        /// <summary>
        /// Callers pass a sentence stating which rule the data broke; it is placed after the fixed
        /// lead-in, inside the colour tag.
        /// </summary>
        public BlurtServiceInvalidDataOnSequencePlayer(string sequencePlayerDataError) : base(string.Format(_message, sequencePlayerDataError))
        {
        }
        
        #endregion
    }
    
    public class BlurtServiceEmptyColorMaterialsListException : Exception
    {
        #region Constants
        
        private const string _message = @"The blurt is missing the materials color list. (BlurtColorMaterialsScriptableObject.cs)";
        
        #endregion
        
        #region Constructors

        /// <summary>
        /// Takes no argument, so the message is the constant text alone.
        /// </summary>
        public BlurtServiceEmptyColorMaterialsListException() : base(_message)
        {
        }
        
        #endregion
    }
    
    public class BlurtServiceNullMaterialException : Exception
    {
        #region Constants
        
        private const string _message = @"The Blurt color material list is missing a value for color - <color=lime>{0}</color>";
        
        #endregion
        
        #region Constructors

        /// <summary>
        /// The colour goes through string.Format, so the message shows the BlurtColor member's
        /// name.
        /// </summary>
        public BlurtServiceNullMaterialException(Shared.BlurtColor missingColor) : base(string.Format(_message, missingColor))
        {
        }
        
        #endregion
    }
}
