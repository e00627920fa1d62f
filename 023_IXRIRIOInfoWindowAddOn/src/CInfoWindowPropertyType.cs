using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// Property types of the info window; the only one is link
    /// </summary>
    public class CInfoWindowPropertyType : CPropertyType
    {
        /// <summary>
        /// The single instance stands for the link type; lookups compare against this reference, so
        /// no further instances should be created for it.
        /// </summary>
        public static readonly CInfoWindowPropertyType link = new CInfoWindowPropertyType();

        /// <summary>
        /// Declared after link so the static initializer sees a non-null key; moving it above link
        /// would store a null key and throw.
        /// </summary>
        private static readonly Dictionary<CPropertyType, Type> PROPERTY_TYPES
          = new Dictionary<CPropertyType, Type>() {
            { link, typeof(CProperty) },
          };


        /// <summary>
        /// Protected constructor
        /// </summary>
        protected CInfoWindowPropertyType() : base()
        {
        }

        /// <summary>
        /// A customizable property type must implement this function.
        /// It should find the associated CProperty type of the
        /// CPropertyType. This information is necessary for the work
        /// of the framework.
        /// </summary>
        /// <returns>The type of the property associated with this property type</returns>
        protected override Type getTypeOfProperty()
        {
            if (PROPERTY_TYPES.ContainsKey(this))
            {
                return PROPERTY_TYPES[this];
            }
            else
            {
                // Any type not in the table falls back to the base class mapping.
                return base.getTypeOfProperty();
            }
        }


    }
}
