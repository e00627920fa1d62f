/*
 * Maps classes whose properties carry CTurboDataSetColumn attributes onto rows of named tables in
 * a CTurboDataSet, using reflection over those properties. Loading looks up the table by
 * TableName, reads one row per instance and turns each trimmed cell string into the property's
 * type, handling defaults, legacy column names, setter functions, list cells and relation columns
 * that pull rows from other tables. Writing runs the other way: each attributed property becomes a
 * cell string, related tables are written first so their row indexes land in the parent's cell,
 * and the row is appended. Clone, IsEqual, Differences and ToString walk the same attributed
 * properties and recurse into relation properties. A static cache of LoadAsList methods, keyed by
 * attribute text, is shared by every load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet
{
	/// <summary>
	/// Only public properties carrying CTurboDataSetColumn or a subclass of it take part in any
	/// method here. Every matching attribute on a property is processed, so a property with two
	/// such attributes is read, written and compared twice.
	/// </summary>
	public abstract class CManagedTurboDataTable : ICloneable
	{
		/// <summary>
		/// Name of the data set table that holds rows of this type. Load, write, table creation and
		/// ToString all key on it.
		/// </summary>
		public abstract string TableName { get; }

		/// <summary>
		/// LoadAsList(Type) calls this to get a fresh instance per row. The generic Clone&lt;T&gt;
		/// below is a reflection helper an override can use.
		/// </summary>
		public abstract object Clone();

		/// <summary>
		/// Uses the attribute's ColumnName rather than the property name. For example, columns A=1
		/// and B=null in table T give "T: A: '1'; B: 'null'; ".
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (var item in GetType().GetProperties())
			{
				foreach (var attr in Attribute.GetCustomAttributes(item))
				{
					if (attr.GetType() == typeof(CTurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(CTurboDataSetColumn)))
					{
						CTurboDataSetColumn? attribute = (CTurboDataSetColumn)attr;
						sb.Append(attribute.ColumnName);
						sb.Append(": '");
						sb.Append(item.GetValue(this)?.ToString() ?? "null");
						sb.Append("'; ");
					}
				}
			}

			return $"{TableName}: {sb}";
		}

		/// <summary>
		/// Runs before any derived constructor body, so a derived constructor can still overwrite
		/// these defaults. The Default value is assigned as is, without conversion, so it must
		/// already fit the property type or SetValue throws. Properties whose Default is the
		/// DefaultNotSet sentinel keep their normal initial value.
		/// </summary>
		public CManagedTurboDataTable()
		{
			foreach (var item in GetType().GetProperties())
			{
				foreach (var attr in Attribute.GetCustomAttributes(item))
				{
					if (attr.GetType() == typeof(CTurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(CTurboDataSetColumn)))
					{
						var val = ((CTurboDataSetColumn)attr).Default;
						if(!(val is CTurboDataSetColumn.DefaultNotSet))
						{
							item.SetValue(this, val);
						}
					}
				}
			}
		}

		/// <summary>
		/// Properties are read from this instance's runtime type but written to a new T, so T must
		/// declare the same properties. Values are copied by kind: null stays null, ICloneable
		/// values are cloned, relation values are cloned table by table, and anything else is
		/// shared.
		/// </summary>
		public object Clone<T>() where T : CManagedTurboDataTable, new()
		{
			T newTable = new T();

			foreach (var item in GetType().GetProperties())
			{
				foreach (var attr in Attribute.GetCustomAttributes(item))
				{
					Type attrType = attr.GetType();
					if (attrType == typeof(CTurboDataSetColumn) || attrType.IsSubclassOf(typeof(CTurboDataSetColumn)))
					{
						var checkedObj = item.GetValue(this, null);

						if (checkedObj == null)
						{
							checkedObj = null;
						}
						else if (checkedObj is ICloneable clonableObj)
						{
							checkedObj = clonableObj.Clone();
						}
						else if (attrType.IsGenericType && (attrType.GetGenericTypeDefinition() == typeof(CTurboDataSetColumnRelation<>) ||
								 attrType.GetGenericTypeDefinition() == typeof(CTurboDataSetColumnAnyRelation<>)))
						{
							if (item.PropertyType.IsSubclassOf(typeof(CManagedTurboDataTable)))
							{
								checkedObj = ((CManagedTurboDataTable)checkedObj).Clone();
							}
							else if (checkedObj is IEnumerable<CManagedTurboDataTable> enumerable)
							{
								// The property type must be a concrete IList with a parameterless
								// constructor, such as List<SomeTable>. The new list receives a
								// clone of each element, in the same order.
								IList list = (IList)Activator.CreateInstance(item.PropertyType)!;
								foreach (var val in enumerable)
								{
									list.Add(val.Clone());
								}
								checkedObj = list;
							}
						}
						else if (checkedObj.GetType().IsArray && checkedObj is Array array)
						{
							Array clonedArray = Array.CreateInstance(item.PropertyType.GetElementType()!, array.Length);
							for (int i = 0; i < array.Length; i++)
							{
								var elem = array.GetValue(i);
								if (elem is ICloneable cloneable)
									elem = cloneable.Clone();
								clonedArray.SetValue(elem, i);
							}
							checkedObj = clonedArray;
						}
						item.SetValue(newTable, checkedObj, null);
					}
				}
			}

			return newTable;
		}

		/// <summary>
		/// Stops at the first mismatch and returns false. Index and DoNotCompare columns are
		/// skipped, so two rows that differ only in their row index compare equal. A custom
		/// IsEqualFunction takes precedence over every other rule and also receives null values.
		/// The argument is read with this instance's property list, so it must be of the same type.
		/// </summary>
		public bool IsEqual(CManagedTurboDataTable a_TurboDataSetTable)
		{
			foreach (var item in GetType().GetProperties())
			{
				foreach (var attr in Attribute.GetCustomAttributes(item))
				{
					Type attrType = attr.GetType();
					if (attrType == typeof(CTurboDataSetColumn) || attrType.IsSubclassOf(typeof(CTurboDataSetColumn)))
					{
						if (((CTurboDataSetColumn)attr).Index || ((CTurboDataSetColumn)attr).DoNotCompare)
						{
							continue;
						}
						var localValue = item.GetValue(this, null);
						var newValue = item.GetValue(a_TurboDataSetTable, null);

						if (((CTurboDataSetColumn)attr).IsEqualFunction is not null)
						{
							if (!((CTurboDataSetColumn)attr).IsEqualFunction!.Invoke(localValue, newValue))
							{
								return false;
							}
						}
						else if (localValue == null && newValue == null)
						{
							continue;
						}
						else if ((localValue == null && newValue != null) || (localValue != null && newValue == null))
						{
							return false;
						} 
						else if (attrType.IsGenericType && (attrType.GetGenericTypeDefinition() == typeof(CTurboDataSetColumnRelation<>) ||
								 attrType.GetGenericTypeDefinition() == typeof(CTurboDataSetColumnAnyRelation<>)))
						{
							if (item.PropertyType.IsSubclassOf(typeof(CManagedTurboDataTable)))
							{
								var localObj = (CManagedTurboDataTable)localValue;
								var newObj = (CManagedTurboDataTable)newValue;
								if (!localObj.IsEqual(newObj))
								{
									return false;
								}
								continue;
							}
							else
							{
								var localEnumerable = localValue as IEnumerable<CManagedTurboDataTable>;
								var newEnumerable = newValue as IEnumerable<CManagedTurboDataTable>;
								// A value that is not an IEnumerable of tables becomes null here
								// and is treated as unequal. Lists of different lengths are also
								// unequal, before any element is compared.
								if (localEnumerable?.Count() != newEnumerable?.Count() || localEnumerable == null || newValue == null)
								{
									return false;
								}
								// Zip pairs elements by position. The same tables in a different
								// order therefore compare unequal.
								foreach(var match in localEnumerable.Zip(newEnumerable!, Tuple.Create))
								{
									if(!match.Item1.IsEqual(match.Item2))
									{
										return false;
									}
								}
								continue;
							}
						} 
						else if (localValue != null && newValue != null && localValue.GetType().IsArray)
						{
							// Arrays are compared element by element with Equals. As a result, two
							// int arrays {1,2} count as equal even though they are separate array
							// instances.
							Array localArray = (Array)localValue;
							Array newArray = (Array)newValue;

							if (localArray.Length != newArray.Length)
							{
								return false;
							}

							for (int i = 0; i < localArray.Length; i++)
							{
								// A null element on this side makes the conditional expression
								// yield null, and ?? false treats that as a match.
								if (!localArray.GetValue(i)?.Equals(newArray.GetValue(i)) ?? false)
								{
									return false;
								}
							}
						} 
						else if (!localValue.Equals(newValue))
						{
							return false;
						}
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Follows the same rules as IsEqual but collects every mismatch instead of stopping. Each
		/// SaveDataDiff is named a_NamePrefix plus the property name. Recursion extends the prefix,
		/// so nested differences carry a path.
		/// </summary>
		public List<SaveDataDiff> Differences(CManagedTurboDataTable a_TurboDataSetTable, string a_NamePrefix = "")
		{
			List<SaveDataDiff> result = new List<SaveDataDiff>();

			foreach (var item in GetType().GetProperties())
			{
				foreach (var attr in Attribute.GetCustomAttributes(item))
				{
					Type attrType = attr.GetType();
					if (attrType == typeof(CTurboDataSetColumn) || attrType.IsSubclassOf(typeof(CTurboDataSetColumn)))
					{
						if (((CTurboDataSetColumn)attr).Index || ((CTurboDataSetColumn)attr).DoNotCompare)
						{
							continue;
						}
						var localValue = item.GetValue(this, null);
						var newValue = item.GetValue(a_TurboDataSetTable, null);

						if (((CTurboDataSetColumn)attr).IsEqualFunction is not null)
						{
							if (!((CTurboDataSetColumn)attr).IsEqualFunction!.Invoke(localValue, newValue))
							{
								result.Add(new SaveDataDiff(a_NamePrefix + item.Name, newValue, localValue));
							}
						}
						else if (localValue is null && newValue is null)
						{
							continue;
						}
						else if ((localValue is null && newValue is not null) || (localValue is not null && newValue is null))
						{
							result.Add(new SaveDataDiff(a_NamePrefix + item.Name, newValue, localValue));
						}
						else
						{
							if (attrType.IsGenericType && (attrType.GetGenericTypeDefinition() == typeof(CTurboDataSetColumnRelation<>) ||
								 attrType.GetGenericTypeDefinition() == typeof(CTurboDataSetColumnAnyRelation<>)))
							{
								if (item.PropertyType.IsSubclassOf(typeof(CManagedTurboDataTable)))
								{
									var localObj = (CManagedTurboDataTable)localValue;
									var newObj = (CManagedTurboDataTable)newValue;
									// Builds a dotted path for the nested table. With an empty
									// prefix and property Sub, the child receives "Sub.". With
									// prefix "Cfg." it receives "Cfg.Sub.", and with prefix "Cfg"
									// it receives "Cfg.Sub.".
									string prefixName = a_NamePrefix != ""
										? (a_NamePrefix.EndsWith(".") ? a_NamePrefix + item.Name : a_NamePrefix + "." + item.Name)
										: item.Name;
									result.AddRange(localObj.Differences(newObj, prefixName + "."));
									continue;
								}
								else
								{
									var localEnumerable = localValue as IEnumerable<CManagedTurboDataTable>;
									var newEnumerable = newValue as IEnumerable<CManagedTurboDataTable>;
									if (localEnumerable?.Count() != newEnumerable?.Count() || localEnumerable == null || newValue == null)
									{
										// When counts differ, one entry is recorded for the whole
										// list and its elements are not compared.
										result.Add(new SaveDataDiff(a_NamePrefix + item.Name + ".Count()", localEnumerable?.Count(), newEnumerable?.Count()));
										continue;
									}
									int count = 0;
									foreach (var match in localEnumerable.Zip(newEnumerable!, Tuple.Create))
									{
										// Each element pair is compared with prefix "[index].".
										// For example, a mismatch in property X of the second
										// element, with an empty outer prefix, is named "[1].X".
										result.AddRange(match.Item1.Differences(match.Item2, $"{a_NamePrefix}[{count}]."));
										count++;
									}
									continue;
								}
							}
						
							if (localValue != null && newValue != null && localValue.GetType().IsArray)
							{
								Array localArray = (Array)localValue;
								Array newArray = (Array)newValue;

								if (localArray.Length != newArray.Length)
								{
									result.Add(new SaveDataDiff(a_NamePrefix + "[Length]", newArray.Length, localArray.Length));
									continue;
								}

								for (int i = 0; i < localArray.Length; i++)
								{
									if (!localArray.GetValue(i)?.Equals(newArray.GetValue(i)) ?? false)
									{
										result.Add(new SaveDataDiff($"{a_NamePrefix}{item.Name}[{i}]", newArray.GetValue(i), localArray.GetValue(i)));
										// Only the first differing index of an array is reported.
										break;
									}
								}
							}
							else if (!localValue.Equals(newValue))
							{
								result.Add(new SaveDataDiff(a_NamePrefix + item.Name, newValue, localValue));
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Needs a type with a parameterless constructor. If the created object is not a
		/// CManagedTurboDataTable, the cast gives null and ArgumentNullException is thrown. Only
		/// the first row is read.
		/// </summary>
		public static object Load(CTurboDataSet a_Ds, Type a_TableType)
		{
			CManagedTurboDataTable? tableObj = Activator.CreateInstance(a_TableType) as CManagedTurboDataTable;
			if (tableObj == null)
			{
				throw new ArgumentNullException($"CManagedTurboDataTable for Type {a_TableType} is null");
			}
			return LoadSingle(a_Ds, tableObj);

		}

		public static T Load<T>(CTurboDataSet a_Ds) where T : CManagedTurboDataTable, new()
		{
			return LoadSingle<T>(a_Ds);
		}

		/// <summary>
		/// Shared by every load. Relation attributes whose ToString text is equal share one cached
		/// MethodInfo.
		/// </summary>
		private static Dictionary<string, System.Reflection.MethodInfo> cachedLoadAsListMethods = new Dictionary<string, System.Reflection.MethodInfo>();

		public static T LoadSingle<T>(CTurboDataSet a_Ds) where T : CManagedTurboDataTable, new()
		{
			var tableObj = new T();
			return (T)LoadSingle(a_Ds, tableObj);
		}

		/// <summary>
		/// A missing table throws ArgumentException. An existing but empty table returns the
		/// instance untouched, still holding its constructor defaults. Otherwise row 0 is read into
		/// the given instance and returned, and extra rows are only reported on the console.
		/// </summary>
		public static CManagedTurboDataTable LoadSingle(CTurboDataSet a_Ds, CManagedTurboDataTable a_TableInstance)
		{
			string tableName = a_TableInstance.TableName;

			CTurboDataTable? table = a_Ds.getTable(tableName);

			if (table is not null && table.rowCount > 0)
			{
				if (table.rowCount > 1)
				{
					Console.WriteLine("Table '" + tableName + "' has more than 1 column");
				}
				return ReadLineFromTurboDataTable(0, a_Ds, table, a_TableInstance);
			}
			else if (table is null)
			{
				throw new ArgumentException("Table '" + tableName + "' not found in data set " + a_Ds.name);
			}

			return a_TableInstance;
		}

		/// <summary>
		/// Each row is read into a Clone of one template instance, so the template's constructor
		/// defaults carry into every row. A missing table throws only when a_ignoreEmptyTable is
		/// false. An empty table returns an empty list either way.
		/// </summary>
		public static IEnumerable LoadAsList(CTurboDataSet a_Ds, Type a_TableType, bool a_ignoreEmptyTable = true)
		{
			CManagedTurboDataTable? tableObj = Activator.CreateInstance(a_TableType) as CManagedTurboDataTable;
			IList? outputList = Activator.CreateInstance(typeof(List<>).MakeGenericType(new Type[] { a_TableType })) as IList;
			if (tableObj == null || outputList == null)
			{
				throw new ArgumentNullException($"CManagedTurboDataTable for Type {a_TableType} is null");
			}

			string tableName = tableObj.TableName;

			CTurboDataTable? table = a_Ds.getTable(tableName);

			if (table is not null && table.rowCount > 0)
			{
				for (int i = 0; i < table.rowCount; i++)
				{
					CManagedTurboDataTable newInstnace = (CManagedTurboDataTable)tableObj.Clone();
					outputList.Add(ReadLineFromTurboDataTable(i, a_Ds, table, newInstnace));
				}

				return outputList;
			}
			else if (!a_ignoreEmptyTable && table is null)
			{
				throw new ArgumentException("Table '" + tableName + "' not found in data set " + a_Ds.name);
			}

			return outputList;
		}

		/// <summary>
		/// a_TableName lets the same type read a table whose name differs from its TableName. Each
		/// row gets a fresh new T. Every path shown returns a list, empty when the table is missing
		/// or has no rows and the flag allows it.
		/// </summary>
		public static IEnumerable<T>? LoadAsList<T>(CTurboDataSet a_Ds, string? a_TableName = null, bool a_ignoreEmptyTable = true) where T : CManagedTurboDataTable, new()
		{
			T tableObj = new T();
			if (a_TableName == null)
			{
				a_TableName = tableObj.TableName;
			}

			CTurboDataTable? table = a_Ds.getTable(a_TableName);

			if (table is not null && table.rowCount > 0)
			{
				List<T> outputList = new List<T>(table.rowCount);
				for (int i = 0; i < table.rowCount; i++)
				{
					outputList.Add(ReadLineFromTurboDataTable<T>(i, a_Ds, table, null));
				}

				return outputList;
			}
			else if (!a_ignoreEmptyTable && table is null)
			{
				throw new ArgumentException("Table '" + a_TableName + "' not found in data set " + a_Ds.name);
			}

			return new List<T>();
		}

		/// <summary>
		/// Empty pieces are dropped and the rest are not trimmed. With separator ";", the cell
		/// "1;;2;" yields ["1","2"], and an empty cell yields an empty list.
		/// </summary>
		private static List<string> getValueListFromCell(CTurboDataSetColumn a_ColumnInfo, string a_turboDataSetCell)
		{
			return a_turboDataSetCell.Split(a_ColumnInfo.ListSeparator, StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		/// <summary>
		/// Creates a fresh instance when none is passed, then forwards to the overload that takes
		/// the instance before the table.
		/// </summary>
		public static Table? ReadLineFromTurboDataTable<Table>(int a_line, CTurboDataSet a_Ds, CTurboDataTable a_Table, Table? a_TableInstance = null) where Table : CManagedTurboDataTable, new()
		{
			if (a_TableInstance is null)
			{
				a_TableInstance = new Table();
			}
			if (a_TableInstance is null) { throw new NullReferenceException(); }
			return (Table)ReadLineFromTurboDataTable(a_line, a_Ds, (CManagedTurboDataTable)a_TableInstance, a_Table);
		}

		/// <summary>
		/// Takes the table before the instance and forwards to the implementation overload, so both
		/// argument orders are accepted.
		/// </summary>
		public static CManagedTurboDataTable ReadLineFromTurboDataTable(int a_line, CTurboDataSet a_Ds, CTurboDataTable a_Table, CManagedTurboDataTable a_TableInstance)
		{
			return ReadLineFromTurboDataTable(a_line, a_Ds, a_TableInstance, a_Table);
		}

		/// <summary>
		/// String is excluded because it implements IEnumerable over its characters. Arrays and
		/// lists count as enumerable.
		/// </summary>
		private static bool propIsEnumerable(System.Reflection.PropertyInfo a_PropertyInfo)
		{
			var iTypes = a_PropertyInfo.PropertyType.GetInterfaces();

			return (a_PropertyInfo.PropertyType != typeof(string)) && iTypes.Any(i => i == typeof(System.Collections.IEnumerable));
		}



		/// <summary>
		/// For each attributed property, the cell is found by ColumnName or by the first legacy
		/// name present in the table. A default is applied when the cell is empty or optional and
		/// absent. Then the value is set by SetterFunction, relation loading, list splitting or
		/// scalar conversion, in that priority. The instance passed in is filled and returned.
		/// </summary>
		public static CManagedTurboDataTable ReadLineFromTurboDataTable(int a_line, CTurboDataSet a_Ds, CManagedTurboDataTable a_TableInstance, CTurboDataTable a_Table)
		{
			// Turns a separated cell into an array of the element type or a new list of the
			// property type. Each piece goes through SetterFunction when present, otherwise
			// through ConvertPropertyValue. An empty cell gives an empty array or list.
			void setEnumerableValue(CTurboDataSetColumn a_TurboDataSetColumn, System.Reflection.PropertyInfo a_Prop, string a_ColumnString)
			{
				var attrValueList = getValueListFromCell(a_TurboDataSetColumn, a_ColumnString);
				if (a_Prop.PropertyType.IsArray)
				{
					Array attrList = Array.CreateInstance(a_Prop.PropertyType.GetElementType()!, attrValueList.Count);
					if (a_TurboDataSetColumn.SetterFunction != null)
					{
						for (int i = 0; i < attrValueList.Count(); i++)
						{
							attrList.SetValue(a_TurboDataSetColumn.SetterFunction!(attrValueList[i]), i);
						}
					}
					else
					{
						for (int i = 0; i < attrValueList.Count(); i++)
						{
							attrList.SetValue(ConvertPropertyValue(attrValueList[i], a_Prop, a_Prop.PropertyType.GetElementType()!), i);
						}
					}
					a_Prop.SetValue(a_TableInstance, attrList);
				}
				else
				{
					// Takes the first generic argument as the element type, so non-array
					// collections must be generic and constructible, such as List<int>.
					Type innerType = a_Prop.PropertyType.GetGenericArguments().First();
					IList attrList = (System.Collections.IList)Activator.CreateInstance(a_Prop.PropertyType)!;

					if (a_TurboDataSetColumn.SetterFunction != null)
					{
						foreach (var attr in attrValueList)
						{
							attrList.Add(a_TurboDataSetColumn.SetterFunction(attr));
						}
					}
					else
					{
						foreach (var attr in attrValueList)
						{
							attrList.Add(ConvertPropertyValue(attr, a_Prop, innerType));
						}
					}
					a_Prop.SetValue(a_TableInstance, attrList);
				}
			}

			foreach (var item in a_TableInstance.GetType().GetProperties())
			{
				foreach (var attr in Attribute.GetCustomAttributes(item))
				{
					Type attrType = attr.GetType();
					if (attrType == typeof(CTurboDataSetColumn) || attrType.IsSubclassOf(typeof(CTurboDataSetColumn)))
					{
						CTurboDataSetColumn attribute = (CTurboDataSetColumn)attr;
						string? columnString = null;

						// try grab column string
						if (a_Table.containsColumn(attribute.ColumnName))
						{
							columnString = a_Table.getItem(attribute.ColumnName, a_line).Trim();
						}
						else if (attribute.LegacyColumnNames != null)
						{
							// Legacy names are tried in their listed order, and the first one
							// found in the table wins. LegacyConversion then reshapes that old
							// cell text.
							string? legacyName = attribute.LegacyColumnNames.FirstOrDefault(a_Table.containsColumn);
							if (legacyName != null)
							{
								string legacyColumnString = a_Table.getItem(legacyName, a_line).Trim();
								columnString = legacyColumnString;
								if (attribute.LegacyConversion != null)
								{
									columnString = attribute.LegacyConversion(legacyColumnString);
								}
							}
						}

						// check if default value is available or is neeeded
						if (columnString == null && attribute.Required && attribute.Default is CTurboDataSetColumn.DefaultNotSet)
						{
							// Reached when the cell is absent, the column is required and no
							// default exists.
							throw new ArgumentException(columnString + " was not found in table " + a_Table.name);
						}
						else if ((columnString == attribute.Empty || (columnString == null && !attribute.Required)) && !(attribute.Default is CTurboDataSetColumn.DefaultNotSet))
						{
							// set target type
							Type? targetType;
							// A null default keeps the property type. Any other default unwraps
							// Nullable, so for an int? property with Default 5, ChangeType
							// converts 5 to int.
							if (attribute.Default == null)
							{
								targetType = item.PropertyType;
							}
							else
							{
								targetType = Nullable.GetUnderlyingType(item.PropertyType) ?? item.PropertyType;
							}

							try
							{
								// Convert.ChangeType cannot turn null into a value type, so a null
								// default on a Nullable property is assigned directly.
								if (Nullable.GetUnderlyingType(item.PropertyType) != null && attribute.Default == null)
								{
									item.SetValue(a_TableInstance, null);
								}
								else
								{
									item.SetValue(a_TableInstance, Convert.ChangeType(attribute.Default, targetType));
								}
								// Skips string parsing only after the default was stored. When the
								// conversion fails, the message is logged and the code falls
								// through to parse the cell string instead.
								continue;
							}
							catch (Exception ex)
							{
								Console.WriteLine($"Cannot convert default value {attribute.Default} to type {targetType} for Property {item.Name} ({ex})");
							}

						}

						// check if value is required
						if (columnString == null && attribute.Required)
						{
							// Reached when a required cell is absent and its default was not
							// applied.
							throw new ArgumentException("Column String is null in table " + a_Table.name + ", but required");
						}
						else
						{
							// if empty and not required set to empty string
							if (columnString == null)
							{
								// An optional, absent column without a default is parsed as "".
								// ConvertPropertyValue maps that to null for Nullable properties
								// and to a type-specific empty value, such as 0, false or
								// DateTime.MinValue, otherwise.
								columnString = "";
							}
						}

						// if setter function is available use it
						if (attribute.SetterFunction != null)
						{
							// A SetterFunction overrides relation handling and built-in
							// conversion. For collection properties it is applied to each piece of
							// the cell.
							if (propIsEnumerable(item))
							{
								setEnumerableValue(attribute, item, columnString);
							}
							else
							{
								item.SetValue(a_TableInstance, attribute.SetterFunction(columnString));
							}
							continue;
						}

						// try convert string to attribute type
						try
						{
							if (attrType.IsGenericType && (attrType.GetGenericTypeDefinition() == typeof(CTurboDataSetColumnRelation<>) ||
								 attrType.GetGenericTypeDefinition() == typeof(CTurboDataSetColumnAnyRelation<>)))
							{
								// The relation attribute type must expose a public LoadAsList
								// method taking the data set and the row indexes. It is looked up
								// once and cached. The cell holds row indexes joined by
								// ListSeparator, so with ";" the cell "0;3" loads rows 0 and 3.
								string cacheKey = attr.ToString()!;
								cachedLoadAsListMethods.TryGetValue(cacheKey, out System.Reflection.MethodInfo? method);
								if (method == null)
								{
									method = attrType.GetMethod("LoadAsList");
									if (method == null)
									{
										throw new System.MethodAccessException("LoadAsList not found for " + cacheKey);
									}
									cachedLoadAsListMethods.Add(cacheKey, method);
								}

								// Select is lazy, so int.Parse runs only when the invoked
								// LoadAsList enumerates the indexes.
								var rowIndexList = getValueListFromCell(attribute, columnString).Select(int.Parse);

								var loadListObj = method.Invoke(attr, new object[] { a_Ds, rowIndexList });
								if (item.PropertyType.IsSubclassOf(typeof(CManagedTurboDataTable)))
								{
									// A single-table property takes the first loaded element. A
									// list property receives the whole loaded collection.
									item.SetValue(a_TableInstance, ((IEnumerable<CManagedTurboDataTable>?)loadListObj)?.First());
								}
								else
								{
									item.SetValue(a_TableInstance, loadListObj);
								}
							}
							else if (propIsEnumerable(item))
							{
								setEnumerableValue(attribute, item, columnString);
							}
							else
							{
								// Check for Nullable Type and set to underlying Type (so it creates attr as type not type?)
								var typeForConversion = Nullable.GetUnderlyingType(item.PropertyType) ?? item.PropertyType;

								// Nullability is taken from the property itself, while the
								// unwrapped type picks the parser. Types that are not supported
								// throw TypeLoadException.
								var conversionResult = ConvertPropertyValue(columnString, item, typeForConversion);

								item.SetValue(a_TableInstance, conversionResult);
							}
						}
						catch (NullReferenceException ex)
						{
							// Only NullReferenceException is rethrown as FormatException with a
							// message. Other conversion exceptions, such as FormatException or
							// OverflowException from Convert, propagate unchanged.
							string errorMsg = $"Cannot convert given string {columnString} to type {item.PropertyType} for Property {item.Name} ({ex})";
							Console.WriteLine(errorMsg);
							throw new FormatException(errorMsg);
						}
					}
				}
			}

			return a_TableInstance;
		}

		/// <summary>
		/// Reads an optional lowercase prefix. For example, "0x1F" gives ("1F",16), "0b101" gives
		/// ("101",2), and "0X1F" or "42" stay base 10 unchanged.
		/// </summary>
		private static (string, int) SplitNumberBase(string strValue)
		{
			int numberBase = 10;
			if (strValue.StartsWith("0x"))
			{
				numberBase = 16;
				strValue = strValue.Substring(2);
			}
			else if (strValue.StartsWith("0b"))
			{
				numberBase = 2;
				strValue = strValue.Substring(2);
			}
			return (strValue, numberBase);
		}

		/// <summary>
		/// An empty string maps to emptyStringValue, or to default(T) when isNullable. Any other
		/// string goes to conversionFunc, whose exceptions reach the caller.
		/// </summary>
		private static T ConvertOrDefault<T>(string strValue, T emptyStringValue, bool isNullable, Func<string, T> conversionFunc)
		{
			if (isNullable && strValue == "")
			{
				return default(T)!;
			}
			if (strValue == "")
			{
				return emptyStringValue;
			}
			return conversionFunc(strValue);
		}

		/// <summary>
		/// Works the same as ConvertOrDefault but passes the number base from SplitNumberBase to
		/// the Convert method.
		/// </summary>
		private static T ConvertWithBaseOrDefault<T>(string strValue, T emptyStringValue, bool isNullable, Func<string, int, T> conversionFunc, int numberBase)
		{
			if (isNullable && strValue == "")
			{
				return default(T)!;
			}
			if (strValue == "")
			{
				return emptyStringValue;
			}
			return conversionFunc(strValue, numberBase);
		}

		/// <summary>
		/// Appends one row for a_SaveData to its table, creating the table if missing, and returns
		/// the new row's index. Cells follow the same property and attribute order that
		/// CreateDataSetTable uses for columns. Null values become "". Related tables are written
		/// first, so their own tables grow before this row is added.
		/// </summary>
		public static int WriteToDataSet(CManagedTurboDataTable a_SaveData, CTurboDataSet a_Ds, bool a_saveWithIndex = true)
		{
			int indexColumnPostition = -1;
			var table = a_SaveData.CreateOrGetTable(a_Ds);
			List<string> row = new List<string>(a_SaveData.GetType().GetProperties().Count());
			foreach (var item in a_SaveData.GetType().GetProperties())
			{
				foreach (var attr in Attribute.GetCustomAttributes(item))
				{
					if (attr.GetType() == typeof(CTurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(CTurboDataSetColumn)))
					{
						var attribute = (CTurboDataSetColumn)attr;
						if (a_saveWithIndex && attribute.Index)
						{
							// The placeholder uses the row count before any related rows are
							// written. Related writes of the same table type can add rows here in
							// the meantime.
							int index = table.rowCount;
							indexColumnPostition = row.Count; //get index position to overwrite with correct index later
							row.Add(index.ToString());
						}
						else
						{
							// from here similar to LoadonV2, but reverse --> Property to String
							var val = item.GetValue(a_SaveData, null);

							if (val == null)
							{
								val = "";
							}
							// check if CTurboDataSetColumnRelation to then respect index overwrite if required
							else if (attr.GetType().IsGenericType && attr.GetType().GetGenericTypeDefinition() == typeof(CTurboDataSetColumnRelation<>))
							{
								// A generic property type is treated as a list of tables. Each
								// element is written as its own row, and the cell stores their row
								// indexes joined by ListSeparator, for example "5;6".
								if (item.PropertyType.IsGenericType)
								{
									var nestedList = WriteListToDataSet((IEnumerable<CManagedTurboDataTable>)val, a_Ds);
									val = string.Join(((CTurboDataSetColumn)attr).ListSeparator, nestedList);
								}
								else
								{
									// A single related table is written recursively, and the cell
									// stores the row index it landed in.
									val = WriteToDataSet((CManagedTurboDataTable)val, a_Ds, a_saveWithIndex);
								}
							}
							else if (attr.GetType().IsGenericType && attr.GetType().GetGenericTypeDefinition() == typeof(CTurboDataSetColumnAnyRelation<>))
							{
								// Invokes WriteAnyRelationToDataSet<T> with T set to the
								// property's first generic argument, so the property must be a
								// generic collection. The cell stores junction-table row indexes.
								var method = typeof(CManagedTurboDataTable).GetMethod("WriteAnyRelationToDataSet");
								Type type = item.PropertyType.GetGenericArguments().First();

								var WriteAnyRelationMethod = method?.MakeGenericMethod(type);
								if (WriteAnyRelationMethod == null) { throw new System.MissingMethodException("Method 'WriteAnyRelationToDataSet' is missing"); };
								var possition = (List<int>)WriteAnyRelationMethod.Invoke(null, new object[] { attr, val, a_Ds, true })!;
								val = string.Join(((CTurboDataSetColumn)attr).ListSeparator, possition);
							}
							else if (val is System.Collections.IList || item.PropertyType.IsArray)
							{
								System.Text.StringBuilder? sb = new System.Text.StringBuilder();
								foreach (var v in (System.Collections.IEnumerable)val)
								{
									// Every element passes through SerializeFunction, and the
									// final separator is trimmed after the loop.
									sb.Append(attribute.SerializeFunction(v) + attribute.ListSeparator);
								}
								if (sb.Length > 0)
								{
									sb.Remove(sb.Length - 1, 1);
								}
								val = sb.ToString();
							}
							else
							{
								val = attribute.SerializeFunction(val);
							}
							row.Add(val?.ToString() ?? "");
						}
					}
				}
			}
			// Read after all related writes, so it is the index this row really takes. For
			// example, if the table holds 3 rows and a same-type child is written first at index
			// 3, this row gets 4, and the index column is rewritten to match.
			int lastRow = table.rowCount;
			if (indexColumnPostition != -1)
			{
				row[indexColumnPostition] = lastRow.ToString(); //overwrite index
			}
			table.addRow(row.ToArray());
			return lastRow;
		}

		/// <summary>
		/// Elements may belong to different tables. Each is written to its own table, and a
		/// junction row of [TableName, rowIndex] is then added. The returned values are
		/// junction-table row indexes. Empty input returns an empty list without creating the
		/// junction table.
		/// </summary>
		public static List<int> WriteAnyRelationToDataSet<T>(CTurboDataSetColumnAnyRelation<T> a_Attr, IEnumerable<CManagedTurboDataTable> a_SaveData, CTurboDataSet a_Ds, bool a_saveWithIndex = true) where T : CManagedTurboDataTable, new()
		{
			List<int> returnValues = new List<int>();
			if (a_SaveData.Count() == 0)
			{
				return returnValues;
			}

			var junctionTable = a_Attr.CreateOrGetJunctionTable(a_Ds);

			// convert manageddatatable to list for input parameter, one element list is reused for every element of a_SaveData
			List<CManagedTurboDataTable> forwardMDTList = new List<CManagedTurboDataTable>(1) { a_SaveData.ElementAt(0) };

			foreach (var element in a_SaveData)
			{
				forwardMDTList[0] = element;
				var rowIndexList = WriteListToDataSet(forwardMDTList, a_Ds, a_saveWithIndex);
				int rowIndex;
				if(rowIndexList.Count == 0)
				{
					// If no index comes back, the last row of the element's own table is used.
					rowIndex = element.CreateOrGetTable(a_Ds).rowCount - 1;
				}
				else
				{
					rowIndex = rowIndexList[0];
				}
				junctionTable.addRow(new string[] { element.TableName, rowIndex.ToString() });
				// The junction row just added is the last one, hence rowCount - 1.
				returnValues.Add(junctionTable.rowCount - 1);
			}
			return returnValues;
		}

		/// <summary>
		/// Writes elements in enumeration order and returns their row indexes in the same order. An
		/// empty input writes nothing.
		/// </summary>
		public static List<int> WriteListToDataSet(IEnumerable<CManagedTurboDataTable> a_SaveData, CTurboDataSet a_Ds, bool a_saveWithIndex = true)
		{
			List<int> returnValues = new List<int>();
			if (a_SaveData.Count() == 0)
			{
				return returnValues;
			}
			foreach (var val in a_SaveData)
			{
				int pos = WriteToDataSet(val, a_Ds, a_saveWithIndex);
				returnValues.Add(pos);
			}
			return returnValues;
		}

		/// <summary>
		/// The new table holds no rows and has one column per column attribute, in property order,
		/// matching the cell order of WriteToDataSet.
		/// </summary>
		public CTurboDataTable CreateDataSetTable()
		{
			CTurboDataTable table = new CTurboDataTable(this.TableName);

			foreach (var item in this.GetType().GetProperties())
			{
				foreach (var attr in Attribute.GetCustomAttributes(item))
				{
					if (attr.GetType() == typeof(CTurboDataSetColumn) || attr.GetType().IsSubclassOf(typeof(CTurboDataSetColumn)))
					{
						var attribute = (CTurboDataSetColumn)attr;
						table.addColumn(attribute.ColumnName);
					}
				}
			}
			return table;
		}

		/// <summary>
		/// Adds a missing table to the data set so later writes and lookups find it. An existing
		/// table is reused without checking its columns.
		/// </summary>
		private CTurboDataTable CreateOrGetTable(CTurboDataSet a_Ds)
		{
			CTurboDataTable table;
			if (a_Ds.getTable(TableName) == null)
			{
				table = CreateDataSetTable();
				a_Ds.addTable(table);
			}
			else
			{
				table = a_Ds.getTable(TableName)!;
			}
			return table;
		}

		/// <summary>
		/// Nullability comes from the property, while the target type comes from a_Type, which is
		/// the element type for list cells. The switch matches the lowercased CLR type name, for
		/// example Int32 becomes "int32". Examples: "0xFF" for byte gives 255, "" for int gives 0,
		/// "" for int? gives null, and TimeSpan throws TypeLoadException.
		/// </summary>
		public static object? ConvertPropertyValue(string a_strValue, System.Reflection.PropertyInfo a_Prop, Type a_Type)
		{
			bool nullable = Nullable.GetUnderlyingType(a_Prop.PropertyType) != null; //null == !Nullable

			string type = a_Type.Name.ToLower();

			if (nullable && a_strValue == "")
			{
				return null;
			}

			if (a_Type.IsEnum)
			{
				// Enum names are parsed case-sensitively, and the TryParse result is returned
				// without checking whether parsing succeeded.
				Enum.TryParse(a_Type, a_strValue, out object? result);
				return result!;
			}

			switch (type)
			{
				case "boolean":
				case "bool":
					return ConvertOrDefault<bool>(a_strValue, false, nullable, Convert.ToBoolean);
				case "char":
					return ConvertOrDefault<char>(a_strValue, '\0', nullable, Convert.ToChar);
				case "string":
					return a_strValue;
				case "int16":
				case "short":
					return ConvertOrDefault<Int16>(a_strValue, 0, nullable, Convert.ToInt16);
				case "int32":
				case "int":
					return ConvertOrDefault<Int32>(a_strValue, 0, nullable, Convert.ToInt32);
				case "int64":
				case "long":
					return ConvertOrDefault<Int64>(a_strValue, 0, nullable, Convert.ToInt64);
				case "byte":
					(string fan_Location, int RefNoBase) = SplitNumberBase(a_strValue);
					return ConvertWithBaseOrDefault<byte>(fan_Location, 0, nullable, Convert.ToByte, RefNoBase);
				case "uint16":
				case "ushort":
					(string fan_Location2, int RefNoBase2) = SplitNumberBase(a_strValue);
					return ConvertWithBaseOrDefault<UInt16>(fan_Location2, 0, nullable, Convert.ToUInt16, RefNoBase2);
				case "uint":
				case "uint32":
					(string fan_Location3, int RefNoBase3) = SplitNumberBase(a_strValue);
					return ConvertWithBaseOrDefault<UInt32>(fan_Location3, 0, nullable, Convert.ToUInt32, RefNoBase3);
				case "uint64":
				case "ulong":
					(string fan_Location4, int RefNoBase4) = SplitNumberBase(a_strValue);
					return ConvertWithBaseOrDefault<UInt64>(fan_Location4, 0, nullable, Convert.ToUInt64, RefNoBase4);
				case "single":
				case "float":
					// Floating-point, decimal and DateTime parsing goes through Convert, which
					// uses the current culture. So "1.5" and "1,5" can parse differently on
					// different machines.
					return ConvertOrDefault<float>(a_strValue, 0, nullable, Convert.ToSingle);
				case "double":
					return ConvertOrDefault<double>(a_strValue, 0, nullable, Convert.ToDouble);
				case "decimal":
					return ConvertOrDefault<Decimal>(a_strValue, 0, nullable, Convert.ToDecimal);
				case "datetime":
					return ConvertOrDefault<DateTime>(a_strValue, DateTime.MinValue, nullable, Convert.ToDateTime);
				case "guid":
					return ConvertOrDefault<System.Guid>(a_strValue, System.Guid.Empty, nullable, System.Guid.Parse);
				default:
					throw new TypeLoadException(a_Type.Name + " unsupported Type");
			}
		}
	}
}
