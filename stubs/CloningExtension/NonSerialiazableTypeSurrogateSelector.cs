// Stand-in for CloningExtension's NonSerialiazableTypeSurrogateSelector: lets BinaryFormatter write types without [Serializable] (e.g. Vector3) field by field via reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace CloningExtension
{
    public class NonSerialiazableTypeSurrogateSelector : ISurrogateSelector, ISerializationSurrogate
    {
        ISurrogateSelector next;

        public void ChainSelector(ISurrogateSelector selector) { next = selector; }

        public ISurrogateSelector GetNextSelector() { return next; }

        public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
        {
            if (!type.IsSerializable && !type.IsPrimitive && !type.IsArray && !type.IsInterface && !typeof(ISerializable).IsAssignableFrom(type))
            {
                selector = this;
                return this;
            }
            if (next != null) return next.GetSurrogate(type, context, out selector);
            selector = null;
            return null;
        }

        // Every instance field, public or private, of the type and its bases, keyed "Declaring.field".
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) yield return f;
        }

        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
                info.AddValue(f.DeclaringType.Name + "." + f.Name, f.GetValue(obj), f.FieldType);
        }

        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
                f.SetValue(obj, info.GetValue(f.DeclaringType.Name + "." + f.Name, f.FieldType));
            return obj;
        }
    }
}
