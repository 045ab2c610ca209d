/*
 * Describes how a type maps to JSON: its element type, whether it is a dictionary, and its
 * properties by name.
 */
using System;
using System.Collections.Generic;


using LitJson;

namespace DJLitJson
{
    internal struct ObjectMetadata
    {

        private Type element_type;
        private bool is_dictionary;
        private IDictionary<string, PropertyMetadata> properties;

        public Type ElementType
        {
            get
            {
                // An unset element type reads as JsonData, so this getter never returns null.
                if (element_type == null)
                    return typeof(JsonData);

                return element_type;
            }

            set { element_type = value; }
        }

        public bool IsDictionary
        {
            get { return is_dictionary; }

            set { is_dictionary = value; }
        }

        public IDictionary<string, PropertyMetadata> Properties
        {
            get { return properties; }

            set { properties = value; }
        }

    }
}
