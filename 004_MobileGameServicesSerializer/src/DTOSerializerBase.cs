/*
 * Serves RestSharp's Serialize(object) by looking up a per-type writer keyed on the object's exact
 * runtime type and running it into a fresh StringBuilder. Subclasses fill the map in their
 * constructor through RegisterType.
 */
using System;
using System.Collections.Generic;
using System.Text;

using RestSharp;
using RestSharp.Extensions;
using RestSharp.Serializers;

namespace MobileGameServices.Serializer
{
    public class DTOSerializerBase : ISerializer
    {
        /// <summary>
        /// Keys are exact types, so an instance of a derived class doesn't match its base type's
        /// entry and needs its own registration.
        /// </summary>
        private Dictionary<Type, Action<object, StringBuilder>> m_serializers = new Dictionary<Type, Action<object, StringBuilder>>();

        public DTOSerializerBase()
        {
            // ContentType marks the text produced here as JSON to the RestSharp client using this
            // serializer.
            ContentType = "application/json";
        }

        public string Serialize(object obj)
        {
            Action<object, StringBuilder> s;
            // GetType is called on obj directly, so a null argument throws before any lookup. An
            // unregistered type throws an exception whose message names the type.
            if (m_serializers.TryGetValue(obj.GetType(), out s))
            {
                var sb = new StringBuilder();
                s(obj, sb);
                return sb.ToString();
            }
            else
            {
                throw new Exception("Can't find serializer for type "+obj.GetType());
            }
        }

        protected void RegisterType<T>(Action<object, StringBuilder> serializer)
        {
            // Dictionary.Add throws if the same type is registered a second time.
            m_serializers.Add(typeof(T), serializer);
        }

        public string ContentType
        {
            get;
            set;
        }

        public string DateFormat
        {
            get;
            set;
        }

        public string Namespace
        {
            get;
            set;
        }

        public string RootElement
        {
            get;
            set;
        }
    }
}
