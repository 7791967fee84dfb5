/*
 * Adds a link property type and maps it to CProperty through a static dictionary. Any other
 * property type falls back to the base mapping.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowPropertyType: CPropertyType
    {
        /// <summary>
        /// Declared above PROPERTY_TYPES so it is already set when used as a key; a null key would
        /// make the dictionary initializer throw.
        /// </summary>
        public static readonly CInfoWindowPropertyType link = new CInfoWindowPropertyType();


        #region Protected Fields
        private static readonly Dictionary<CPropertyType, Type> PROPERTY_TYPES = new Dictionary<CPropertyType, Type>()
		{ 
            { link , typeof(CProperty) },
        };
        #endregion



        #region Protected Methods

        /// <summary>
        /// The base mapping is used for any instance other than link.
        /// </summary>
        protected override Type getTypeOfProperty()
        {
            if (PROPERTY_TYPES.ContainsKey(this))
                return PROPERTY_TYPES[this];

            // otherwise
            return base.getTypeOfProperty();
        }
        #endregion



        // workaround for constructor missing in enum-like-class
        protected CInfoWindowPropertyType()
        { }
    }
}
