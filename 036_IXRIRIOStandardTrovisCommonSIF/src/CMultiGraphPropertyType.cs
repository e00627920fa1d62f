/*
 * Supplies a property type whose shared instance link resolves to CProperty; getTypeOfProperty
 * looks the instance up in a static table and otherwise defers to the base class.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.StandardTrovisCommonSIF
{
    public class CMultiGraphPropertyType : CPropertyType
    {
        public static readonly CMultiGraphPropertyType link = new CMultiGraphPropertyType();
        /// <summary>
        /// link is declared above, so it is already set when this table is built.
        /// </summary>
        private static readonly Dictionary<CPropertyType, Type> PROPERTY_TYPES = new Dictionary<CPropertyType, Type>
        {
            { link, typeof(CProperty) }
        };

        protected CMultiGraphPropertyType()
        { }

        protected override Type getTypeOfProperty()
        {
            if (PROPERTY_TYPES.ContainsKey(this))
                return PROPERTY_TYPES[this];

            return base.getTypeOfProperty();
        }
    }
}
