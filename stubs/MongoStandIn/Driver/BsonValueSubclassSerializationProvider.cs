// Stand-in for the legacy MongoDB C# client API: keeps the 1.x rule that a BsonValue is written by its BsonType.
// MongoDB.Bson 2.x picks a serializer by the runtime type, so a product subclass of a BsonValue (012's BOID, a
// BsonObjectId) and the driver's own BsonDocument subclasses (QueryDocument, ...) would be written as empty
// class maps. This provider answers for every BsonValue subclass declared outside MongoDB.Bson.
using System;
using System.Threading;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace MongoDB.Driver
{
    internal sealed class BsonValueSubclassSerializationProvider : IBsonSerializationProvider
    {
        private static int registered;

        /// <summary>
        /// Registered as soon as this assembly loads: MongoDB.Bson keeps the serializer it first finds for a type,
        /// so the provider must be in place before any BOID is written (MongoClient's static constructor calls it too).
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterOnLoad() { Register(); }

        public static void Register()
        {
            if (Interlocked.Exchange(ref registered, 1) == 0)
                BsonSerializer.RegisterSerializationProvider(new BsonValueSubclassSerializationProvider());
        }

        public IBsonSerializer GetSerializer(Type type)
        {
            if (!typeof(BsonValue).IsAssignableFrom(type) || type.Assembly == typeof(BsonValue).Assembly)
                return null;
            return (IBsonSerializer)Activator.CreateInstance(typeof(SubclassSerializer<>).MakeGenericType(type));
        }

        private sealed class SubclassSerializer<TValue> : SerializerBase<TValue> where TValue : BsonValue
        {
            public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, TValue value)
            {
                var writer = context.Writer;
                if (value == null) { writer.WriteNull(); return; }
                switch (value.BsonType)
                {
                    case BsonType.Document:
                        writer.WriteStartDocument();
                        foreach (var element in value.AsBsonDocument)
                        {
                            writer.WriteName(element.Name);
                            BsonValueSerializer.Instance.Serialize(context, element.Value);
                        }
                        writer.WriteEndDocument();
                        break;
                    case BsonType.Array:
                        writer.WriteStartArray();
                        foreach (var item in value.AsBsonArray)
                            BsonValueSerializer.Instance.Serialize(context, item);
                        writer.WriteEndArray();
                        break;
                    case BsonType.ObjectId:
                        writer.WriteObjectId(value.AsObjectId);
                        break;
                    default:
                        // Any other subclass: write the library's own value of the same content.
                        BsonValueSerializer.Instance.Serialize(context, BsonTypeMapper.MapToBsonValue(BsonTypeMapper.MapToDotNetValue(value)));
                        break;
                }
            }

            public override TValue Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
            {
                throw new NotSupportedException("Values are read back as the library's own " + typeof(BsonValue).Name + " types, not as " + typeof(TValue).Name + ".");
            }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's marker for a module initializer; .NET Framework 4.8 does not declare it.</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
