/*
 * Deserializes interface-typed JSON values into concrete types held in a static map shared by
 * every instance, which Map must fill before reading. CanConvert accepts only interfaces whose
 * type or generic definition is mapped, ReadJson closes a mapped open generic with the requested
 * type arguments, and writing defers to the serializer.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utility
{
	public class InterfaceTypeConverter : JsonConverter
	{
		#region Static Declarations

		private static InterfaceTypeConverter _converter = new InterfaceTypeConverter();

		public static InterfaceTypeConverter Converter
		{
			get { return _converter; }
		}

		private static Dictionary<Type, Type> _abstractTypes = new Dictionary<Type, Type>();

		#endregion

        public override bool CanConvert(Type objectType)
        {
            if (!objectType.IsInterface) return false;

            // Non-generic interfaces match exactly, while generic ones match through their open
            // definition, so one IList<> entry covers IList<int>.
            if (!objectType.IsGenericType) return _abstractTypes.ContainsKey(objectType);

            Type typeDefinition = objectType.GetGenericTypeDefinition();

            return _abstractTypes.ContainsKey(typeDefinition);
        }

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (!objectType.IsGenericType) return serializer.Deserialize(reader, _abstractTypes[objectType]);

			Type typeDefinition = objectType.GetGenericTypeDefinition();
			// With IRepo<> mapped to Repo<>, a request for IRepo<int> yields Repo<int>. If the
			// parameter counts don't match, MakeGenericType throws.
			Type concreteGenericType = _abstractTypes[typeDefinition].MakeGenericType(objectType.GetGenericArguments());

			return serializer.Deserialize(reader, concreteGenericType);
		}

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value);
		}

		public static void Map<T1, T2>()
			where T2 : T1
		{
			Map(typeof(T1), typeof(T2));
		}

		public static void Map(Type abstractType, Type concreteType)
		{
			if (!_abstractTypes.ContainsKey(abstractType))
			{
				_abstractTypes.Add(abstractType, concreteType);
				return;
			}

			// Remapping an existing key replaces its concrete type instead of throwing.
			_abstractTypes[abstractType] = concreteType;
		}

		public static bool HasMapping(Type abstractType)
		{
			return _abstractTypes.ContainsKey(abstractType);
		}

		public static Type GetMappedType(Type abstractType)
		{
			if (_abstractTypes.ContainsKey(abstractType)) return _abstractTypes[abstractType];
			return null;
		}
	}
}
