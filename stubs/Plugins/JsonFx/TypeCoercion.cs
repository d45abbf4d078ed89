// Stands in for the JsonFx 1.x plug-in (its type coercion behind JsonReader): turns the loose values read from
// JSON into a wanted type by reflection. An object (a dictionary) fills a class's public fields and writable
// public properties by key name, other keys being skipped; arrays and lists become T[], List<T> or another
// collection with Add; dictionaries become typed dictionaries; numbers, strings and bools are converted;
// enums are read from their name or number.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace JsonFx
{
	internal static class TypeCoercion
	{
		public static object CoerceType(Type targetType, object value)
		{
			if (value == null)
			{
				return targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null
					? Activator.CreateInstance(targetType)
					: null;
			}
			Type underlying = Nullable.GetUnderlyingType(targetType);
			if (underlying != null)
			{
				targetType = underlying;
			}
			if (targetType == typeof(object) || targetType.IsInstanceOfType(value))
			{
				return value;
			}
			if (targetType.IsEnum)
			{
				if (value is string)
				{
					return Enum.Parse(targetType, (string)value, true);
				}
				return Enum.ToObject(targetType, value);
			}
			if (targetType == typeof(string))
			{
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			if (targetType == typeof(DateTime) && value is string)
			{
				return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			if (value is IDictionary)
			{
				return CoerceDictionary(targetType, (IDictionary)value);
			}
			if (value is IEnumerable && !(value is string))
			{
				return CoerceList(targetType, (IEnumerable)value);
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType))
			{
				return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture);
			}
			// A failed coercion throws InvalidCastException in this stub, whereas JsonFx itself
			// throws its own JsonTypeCoercionException, so a catch written for one type misses the
			// other.
			throw new InvalidCastException("JsonFx: cannot coerce " + value.GetType().FullName + " to " + targetType.FullName);
		}

		private static object CoerceDictionary(Type targetType, IDictionary source)
		{
			Type dictType = GenericDictionaryOf(targetType);
			if (dictType != null)
			{
				Type[] args = dictType.GetGenericArguments();
				Type concrete = targetType.IsInterface ? typeof(Dictionary<,>).MakeGenericType(args) : targetType;
				IDictionary result = (IDictionary)Activator.CreateInstance(concrete);
				foreach (DictionaryEntry entry in source)
				{
					result[CoerceType(args[0], entry.Key)] = CoerceType(args[1], entry.Value);
				}
				return result;
			}

			object target = Activator.CreateInstance(targetType, true);
			foreach (DictionaryEntry entry in source)
			{
				string name = Convert.ToString(entry.Key, CultureInfo.InvariantCulture);
				// Keys match members only by their exact names here, whereas JsonFx itself also
				// finds a member through its [JsonName] attribute and leaves out members marked
				// [JsonIgnore].
				PropertyInfo property = targetType.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
				if (property != null && property.GetIndexParameters().Length == 0 && property.GetSetMethod() != null)
				{
					property.SetValue(target, CoerceType(property.PropertyType, entry.Value), null);
					continue;
				}
				FieldInfo field = targetType.GetField(name, BindingFlags.Public | BindingFlags.Instance);
				if (field != null && !field.IsInitOnly)
				{
					field.SetValue(target, CoerceType(field.FieldType, entry.Value));
				}
			}
			return target;
		}

		private static Type GenericDictionaryOf(Type type)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IDictionary<,>))
			{
				return type;
			}
			foreach (Type i in type.GetInterfaces())
			{
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))
				{
					return i;
				}
			}
			return null;
		}

		private static object CoerceList(Type targetType, IEnumerable source)
		{
			if (targetType.IsArray)
			{
				Type itemType = targetType.GetElementType();
				List<object> items = new List<object>();
				foreach (object item in source)
				{
					items.Add(CoerceType(itemType, item));
				}
				Array array = Array.CreateInstance(itemType, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(items[i], i);
				}
				return array;
			}

			Type elementType = typeof(object);
			foreach (Type i in targetType.IsInterface ? Concat(targetType, targetType.GetInterfaces()) : targetType.GetInterfaces())
			{
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
				{
					elementType = i.GetGenericArguments()[0];
					break;
				}
			}
			Type concrete = targetType.IsInterface ? typeof(List<>).MakeGenericType(elementType) : targetType;
			object list = Activator.CreateInstance(concrete);
			MethodInfo add = concrete.GetMethod("Add", new Type[] { elementType });
			if (add == null)
			{
				throw new InvalidCastException("JsonFx: cannot coerce an array to " + targetType.FullName);
			}
			foreach (object item in source)
			{
				add.Invoke(list, new object[] { CoerceType(elementType, item) });
			}
			return list;
		}

		private static IEnumerable<Type> Concat(Type first, Type[] rest)
		{
			yield return first;
			foreach (Type t in rest)
			{
				yield return t;
			}
		}
	}
}
