using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Renvizo.Design
{
    /// <summary>The wrappers that the type-description providers made for the objects shown.</summary>
    public static class TypeDescriptionProviderHelper
    {
        private static readonly Dictionary<object, object> associations = new Dictionary<object, object>();

        /// <summary>The wrapper shown for an object, made now if its provider makes one; else null.</summary>
        public static object GetAssociation(object primary)
        {
            object wrapper = FindAssociation(primary);
            if (wrapper == null && primary != null)
            {
                TypeDescriptor.GetProperties(primary);
                wrapper = FindAssociation(primary);
            }
            return wrapper;
        }

        public static void RemoveAssociations()
        {
            associations.Clear();
        }

        internal static object FindAssociation(object primary)
        {
            object wrapper;
            return primary != null && associations.TryGetValue(primary, out wrapper) ? wrapper : null;
        }

        /// <summary>The object a wrapper was made for, or null.</summary>
        internal static object FindOriginal(object wrapper)
        {
            return associations.FirstOrDefault(association => association.Value == wrapper).Key;
        }

        internal static void Associate(object primary, object wrapper)
        {
            associations[primary] = wrapper;
        }
    }
}
