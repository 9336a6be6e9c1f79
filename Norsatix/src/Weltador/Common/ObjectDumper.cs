/*
 * Writes a one-line text description of an object graph into a caller-supplied StringBuilder by
 * walking public fields and properties through reflection. Value types and strings are formatted
 * directly; other objects print their type name followed by [Name=value] pairs, and collections
 * print each item followed by a comma. Members marked IgnoreDispatchLoggingProperty are skipped,
 * SensitiveField values are masked, and UserIdProperty Guids go through GetUserId when GetGuidType
 * reports Normal. Each DumpElement call returns the builder's whole content so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Weltador.Common.Utilities;
using static Weltador.Common.Utilities.GuidHelper;
using Weltador.Common.Attributes;

namespace Weltador.Common
{
	public class ObjectDumper
	{
		private readonly int _indentSize;
		private readonly StringBuilder _stringBuilder;
		/// <summary>
		/// Stack of objects on the current recursion path, compared by reference; an object reached
		/// again while still on it prints "..." instead of recursing.
		/// </summary>
		private readonly List<object> _visited = new List<object>();

	
		private ObjectDumper(int indentSize, StringBuilder sb)
		{
			_indentSize = indentSize;
			_stringBuilder = sb;
		}

		public static string Dump(object element, StringBuilder sb)
		{
			return Dump(element, 2, sb);
		}

		public static string Dump(object element, int indentSize, StringBuilder sb)
		{
			ObjectDumper dumper = new ObjectDumper(indentSize, sb);
			// Example: an object Foo with int A = 1 and string B = "x" yields Foo[A=1][B="x"].
			return dumper.DumpElement(element, null);
		}


		private static bool CheckKeyValuePair(object element)
		{
			if (element == null)
				return false;

			if (!element.GetType().IsGenericType)
				return false;

			var typeDefinition = element.GetType().GetGenericTypeDefinition();
			return typeDefinition == typeof(KeyValuePair<,>);
		}

		private string DumpElement(object element, MemberInfo parentInfo, bool skipName = false)
		{
			if (element == null)
			{
				Write("null");
				return _stringBuilder.ToString();
			}


			if (element is ValueType || element is string)
			{
				// parentInfo is the member the value came from, so collection items inherit their
				// field's UserIdProperty mark.
				if (parentInfo != null && parentInfo.GetCustomAttributes(typeof(UserIdPropertyAttribute), true).Any())
				{
					var type = element.GetType();


					if (element is Guid)
					{
						Guid guid = (Guid)element;
						var formatString = (guid.GetGuidType() == GuidType.Normal)
							? guid.GetUserId().ToString()
							: FormatValue(element);
						Write(formatString);
					}
					else if (CheckKeyValuePair(element))
					{
						// KeyValuePair is a value type, so dictionary entries under a
						// UserIdProperty member land here and print as [key,value].
						var key = type.GetProperty("Key").GetValue(element, null);
						var value = type.GetProperty("Value").GetValue(element, null);

						if (key is Guid)
						{
							Guid guid = (Guid)key;
							Write("[{0},",
								(guid.GetGuidType() == GuidType.Normal)
							? guid.GetUserId().ToString()
							: FormatValue(key));
						}
						else
						{
							Write("[{0},", FormatValue(key));
						}

						DumpElement(value, parentInfo, true);
						Write("]");
					}
					else
					{
						Write(FormatValue(element));
					}
				}
				else
				{
					Write(FormatValue(element));
				}
			}
			else
			{
				if (_visited.Any(v => ReferenceEquals(v, element)))
				{
					Write("...");
					return _stringBuilder.ToString();
				}
				// Removed again at the end, so an object shared by two siblings is printed both
				// times; only true cycles are cut.
				_visited.Add(element);
				var type = element.GetType();
				if (!typeof(IEnumerable).IsAssignableFrom(type))
				{
					if (skipName)
					{
						Write("-");
					}
					else
					{
						Write("{0}", type.Name);
					}
				}


				if (element is IEnumerable)
				{
					foreach (object item in (IEnumerable)element)
					{
						DumpElement(item, parentInfo, true);
						Write(",");
					}
				}
				else
				{
					var members = element.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance);
					foreach (var info in members)
					{
						var fieldInfo = info as FieldInfo;
						var propertyInfo = info as PropertyInfo;

						if (fieldInfo == null && propertyInfo == null)
							continue;

						if (info.GetCustomAttributes(typeof(IgnoreDispatchLoggingPropertyAttribute), true).Any())
						{
							continue;
						}

						var memberType = fieldInfo != null ? fieldInfo.FieldType : propertyInfo.PropertyType;
						// The value is read before the SensitiveField check, so a property getter
						// still runs for a masked member.
						var value = fieldInfo != null ? fieldInfo.GetValue(element) : propertyInfo.GetValue(element, null);

						if (info.GetCustomAttributes(typeof(SensitiveFieldAttribute), true).Any())
						{
							Write("[{0}=******]", info.Name);
							continue;
						}

						if (info.GetCustomAttributes(typeof(UserIdPropertyAttribute), true).Any() && memberType == typeof(Guid))
						{
							var guid = (Guid)value;
							if (guid.GetGuidType() == GuidType.Normal)
							{
								Write("[{0}={1}]", info.Name, guid.GetUserId());
							}
							else
							{
								Write("[{0}={1}]", info.Name, FormatValue(value));
							}
						}
						else if ((memberType.IsValueType || memberType == typeof(string)))
						{
							Write("[{0}={1}]", info.Name, FormatValue(value));
						}
						else
						{
							Write("[{0}=", info.Name);
							// byte[] members print as "..." rather than one entry per byte.
							if (memberType != typeof(byte[]))
							{
								DumpElement(value, info, false);
							}
							else
							{
								Write("...");
							}
							Write("]");
						}
					}
				}
				_visited.RemoveAt(_visited.Count - 1);
			}
			return _stringBuilder.ToString();
		}

		private void Write(string value, params object[] args)
		{
			// Called with no format arguments, the text is appended as is, so braces inside
			// formatted values are not parsed as placeholders.
			if (args == null)
				return;

			if (args.Length > 0)
				value = string.Format(value, args);
			_stringBuilder.Append(value);
		}

		private static string FormatValue(object o)
		{
			if (o == null)
				return ("null");

			// ToShortDateString follows the current culture's short date pattern.
			if (o is DateTime)
				return (((DateTime)o).ToShortDateString());

			if (o is string)
				return (string.Format("\"{0}\"", o));

			// Guid.Empty is written as 0; other Guids use ToString below.
			if (o is Guid && (Guid)o == Guid.Empty)
				return "0";

			if (o is ValueType)
				return o.ToString();

			// Reached only for references that are not strings: collections give "...", anything
			// else an empty string.
			if (o is IEnumerable)
				return ("...");

			return "";
		}
	}
}
