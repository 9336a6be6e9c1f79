using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Assets.Scripts.Network.Tcp.Serialize
{
    /// <summary>
    /// protobuf-net over one shared model. The contracts derive from base contracts (Response,
    /// OrderedMessage, ...) without ProtoInclude, and protobuf-net writes only a type's own members,
    /// so before a type is first used each derived contract gets the fields of its base added to
    /// its own, at the base's field number + 1000 (a base of a base at + 2000, and so on).
    /// </summary>
    public class ProtobufSerializer : ISerializer
    {
        private const int BaseFieldOffset = 1000;

        private static readonly RuntimeTypeModel Model = TypeModel.Create();
        private static readonly HashSet<Type> Prepared = new HashSet<Type>();

        public byte[] Serialize(object message)
        {
            Prepare(message.GetType());
            using (var stream = new MemoryStream())
            {
                Model.Serialize(stream, message);
                return stream.ToArray();
            }
        }

        public object Deserialize(byte[] payload, Type type)
        {
            Prepare(type);
            using (var stream = new MemoryStream(payload))
            {
                return Model.Deserialize(stream, null, type);
            }
        }

        private static void Prepare(Type type)
        {
            lock (Prepared)
            {
                PrepareType(type);
            }
        }

        private static void PrepareType(Type type)
        {
            if (type == null || !Prepared.Add(type))
                return;
            if (type.IsArray)
            {
                PrepareType(type.GetElementType());
                return;
            }
            if (type.IsGenericType)
            {
                foreach (var argument in type.GetGenericArguments())
                    PrepareType(argument);
            }
            if (!IsContract(type))
                return;

            // Member types first, so that nested derived contracts are set up before this type's
            // serializer is built.
            foreach (var field in type.GetFields())
                PrepareType(field.FieldType);
            foreach (var property in type.GetProperties())
                PrepareType(property.PropertyType);

            var baseType = type.BaseType;
            if (!IsContract(baseType))
                return;
            PrepareType(baseType);
            // A base that names this type in a ProtoInclude carries its fields to it already.
            foreach (ProtoIncludeAttribute include in Attribute.GetCustomAttributes(baseType, typeof(ProtoIncludeAttribute), false))
                if (include.KnownType == type)
                    return;

            var metaType = Model.Add(type, true);
            foreach (var baseField in Model[baseType].GetFields())
            {
                var field = metaType.AddField(BaseFieldOffset + baseField.FieldNumber, baseField.Member.Name);
                field.DataFormat = baseField.DataFormat;
                field.DynamicType = baseField.DynamicType;
            }
        }

        private static bool IsContract(Type type)
        {
            return type != null && Attribute.IsDefined(type, typeof(ProtoContractAttribute), false);
        }
    }
}
