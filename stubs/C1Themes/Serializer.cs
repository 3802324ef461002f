// STAND-IN for the theme library's serializer, which no registry serves: a small working
// replacement with only the members that DesignerSerializer and its users call.
//
// Save: an object becomes an element named by its registered name; each public read/write property
// a child element holding the value's text when its TypeConverter converts it to and from a string,
// a nested element when the value's type is registered, and otherwise a reference, <Name ref="path"/>,
// whose path comes from GetReferencePath. Load reverses it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using C1.Win.C1Themes.Utils;

namespace C1.Win.C1Themes.Utils
{
    /// <summary>
    /// Maps the types a serializer may write to the names of their elements and their factories.
    /// </summary>
    public class TypeInfoTable
    {
        private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();
        private readonly Dictionary<string, Func<object>> _factories = new Dictionary<string, Func<object>>();

        public void Register(Type type, string name, Func<object> create)
        {
            _names[type] = name;
            _factories[name] = create;
        }

        /// <summary>The registered name of a type, or null.</summary>
        public string GetName(Type type)
        {
            string name;
            return _names.TryGetValue(type, out name) ? name : null;
        }

        /// <summary>The factory registered under a name, or null.</summary>
        public Func<object> GetFactory(string name)
        {
            Func<object> create;
            return _factories.TryGetValue(name, out create) ? create : null;
        }
    }
}

namespace C1.Win.C1Themes.Serialization
{
    public abstract class Serializer
    {
        protected abstract string GetReferencePath(object refValue);

        protected abstract object GetReferenceValue(string refPath);

        public abstract TypeInfoTable TypeInfoTable { get; }

        /// <summary>
        /// Writes the object as XML. An object of an unregistered type throws NotSupportedException.
        /// </summary>
        public void Serialize(Stream stream, object value)
        {
            new XDocument(Write(value)).Save(stream);
        }

        /// <summary>
        /// Reads an object written by Serialize. An unknown element name throws InvalidDataException.
        /// </summary>
        public object Deserialize(Stream stream)
        {
            return Read(XDocument.Load(stream).Root);
        }

        private XElement Write(object value)
        {
            var name = TypeInfoTable.GetName(value.GetType());
            if (name == null)
                throw new NotSupportedException($"Type {value.GetType()} is not registered.");

            var element = new XElement(name);
            foreach (var property in value.GetType().GetProperties())
            {
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                    continue;
                var member = property.GetValue(value);
                if (member == null)
                    continue;

                var converter = TypeDescriptor.GetConverter(property.PropertyType);
                if (TypeInfoTable.GetName(member.GetType()) != null)
                    element.Add(new XElement(property.Name, Write(member)));
                else if (converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string)))
                    element.Add(new XElement(property.Name, converter.ConvertToInvariantString(member)));
                else
                    element.Add(new XElement(property.Name, new XAttribute("ref", GetReferencePath(member))));
            }
            return element;
        }

        private object Read(XElement element)
        {
            var create = TypeInfoTable.GetFactory(element.Name.LocalName);
            if (create == null)
                throw new InvalidDataException($"Unknown element <{element.Name}>.");

            var value = create();
            foreach (var child in element.Elements())
            {
                var reference = child.Attribute("ref");
                var property = value.GetType().GetProperty(child.Name.LocalName);
                var member = reference != null ? GetReferenceValue(reference.Value) : null;
                if (property == null)
                    throw new InvalidDataException($"<{element.Name}> has no member {child.Name}.");
                if (reference == null)
                    member = child.HasElements ? Read(child.Elements().First())
                        : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(child.Value);
                property.SetValue(value, member);
            }
            return value;
        }
    }
}
