// Stand-in for the Unity engine (not Unity itself): JsonUtility with Unity's field rules, doing the work through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			FloatFormatHandling = FloatFormatHandling.DefaultValue,
		};

		public static string ToJson(object obj, bool prettyPrint)
		{
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }

		/// <summary>Fields the text does not mention keep their values.</summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonConvert.PopulateObject(json, objectToOverwrite, settings);
		}

		/// <summary>The types Unity serializes in a field.</summary>
		internal static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			// Only the element type is checked, so a list of lists or an array of arrays passes
			// here, whereas Unity doesn't serialize nested container fields.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType)
				return false;
			return t.GetCustomAttribute<SerializableAttribute>() != null;
		}

		sealed class UnityFieldResolver : DefaultContractResolver
		{
			static readonly ObjectReferenceConverter reference = new ObjectReferenceConverter();

			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				var members = new List<MemberInfo>();
				var chain = new List<Type>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject)
					&& t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
					chain.Insert(0, t);
				foreach (Type t in chain)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
							members.Add(f);
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				Type t = p.PropertyType;
				if (typeof(Object).IsAssignableFrom(t))
					p.Converter = reference;
				else if (typeof(Object).IsAssignableFrom(t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object)))
					p.ItemConverter = reference;
				if (!t.IsValueType)
					p.ValueProvider = new DefaultWhenNull(p.ValueProvider, t);
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract c = base.CreateObjectContract(objectType);
				if (c.DefaultCreator == null && !objectType.IsAbstract)
					c.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
				return c;
			}
		}

		/// <summary>Unity writes an empty list or a default object where a field holds null.</summary>
		sealed class DefaultWhenNull : IValueProvider
		{
			internal static readonly object NoObject = new object();

			readonly IValueProvider inner;
			readonly Type type;

			public DefaultWhenNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

			public object GetValue(object target)
			{
				object v = inner.GetValue(target);
				if (v != null)
					return v;
				if (typeof(Object).IsAssignableFrom(type))
					return NoObject;
				if (type == typeof(string))
					return "";
				if (type.IsArray)
					return Array.CreateInstance(type.GetElementType(), 0);
				return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
			}

			public void SetValue(object target, object value) { inner.SetValue(target, value); }
		}

		/// <summary>A UnityEngine.Object in a field is written as {"instanceID":N}; reading keeps the field's current object.</summary>
		sealed class ObjectReferenceConverter : JsonConverter
		{
			public override bool CanConvert(Type t) { return typeof(Object).IsAssignableFrom(t); }

			public override bool CanWrite { get { return true; } }

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				writer.WriteStartObject();
				writer.WritePropertyName("instanceID");
				writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
				writer.WriteEndObject();
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				JToken.Load(reader);
				return existingValue as Object;
			}
		}
	}
}
