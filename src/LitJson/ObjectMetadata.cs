/*
 * Holds metadata about one type as a value type: an element type, a dictionary flag and a map of
 * property metadata keyed by property name.
 */
using System;
using System.Collections.Generic;

namespace LitJson
{
    internal struct ObjectMetadata
    {
	    private Type element_type;
	    private bool is_dictionary;
	    private IDictionary<string, PropertyMetadata> properties;

	    public Type ElementType {
		    get {
			    // An unset element type reads as JsonData, so even a default struct never returns
			    // null here.
			    if (element_type == null)
				    return typeof(JsonData);

			    return element_type;
		    }

		    set { element_type = value; }
	    }

	    public bool IsDictionary {
		    get { return is_dictionary; }
		    set { is_dictionary = value; }
	    }

	    public IDictionary<string, PropertyMetadata> Properties {
		    get { return properties; }
		    set { properties = value; }
	    }
    }
}
