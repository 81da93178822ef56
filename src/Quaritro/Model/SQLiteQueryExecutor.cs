/*
 * Runs SQL against one replaceable SqliteDatabase and turns result rows into entity objects.
 * ExecuteQuery matches each column name to a public field, or failing that a public property, of
 * the target type. It converts each cell through ParserValue, which maps int, double, string or
 * null cells onto the member's declared type after unwrapping Nullable. A row that fails
 * conversion is reported and dropped, so a result can hold fewer entities than the query returned
 * rows. SetDatabase redirects every later call made through this executor.
 */
using System.Collections.Generic;
using System.Reflection;
using System;

namespace Quaritro.Model
{
    public class SQLiteQueryExecutor
    {
        /// <summary>
        /// All repositories sharing this executor read through this one reference.
        /// </summary>
        private SqliteDatabase _database;

        public SQLiteQueryExecutor(SqliteDatabase database)
        {
            SetDatabase(database);
        }

        public void SetDatabase(SqliteDatabase database)
        {
            _database = database;
        }

        public void ExecuteNonQuery(string query, IList<object> bindParams)
        {
            // Failures are reported and swallowed, so the caller cannot tell whether the statement
            // ran.
            try
            {
                _database.ExecuteNonQuery(query, bindParams);
            }
            catch (Exception e)
            {
                ErrorReportApi.SendClientErrorReport("query:" + query + ", error:" + e.Message + "@" + e.StackTrace);
            }
        }

        /// <summary>クエリを実行し、返却された行をエンティティに変換する</summary>
        public T[] ExecuteQuery<T>(string query, IList<object> bindParams) where T : new()
        {

            // Errors raised by the database call itself are not caught here; only the per-row
            // conversion below is guarded.
            DataTable dataTable = _database.ExecuteQuery(query, bindParams);

            // The method never returns null: a missing table or no rows gives an empty array.
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                return new T[0];
            }

            int rowCount = dataTable.Rows.Count;

            List<T> entityList = new List<T>();

            for (int i = 0; i < rowCount; i++)
            {
                try
                {
                    DataRow row = dataTable.Rows[i];

                    T entity = new T();

                    Type type = typeof(T);

                    foreach (KeyValuePair<string, object> cell in row)
                    {

                        // GetField(string) matches public members by exact, case-sensitive name. A
                        // field wins over a property of the same name, and a column matching
                        // neither is skipped, so the member keeps its default value.
                        FieldInfo fieldInfo = type.GetField(cell.Key);

                        if (fieldInfo != null)
                        {
                            fieldInfo.SetValue(entity, ParserValue(cell.Value, fieldInfo.FieldType));
                            continue;
                        }

                        PropertyInfo propInfo = type.GetProperty(cell.Key);
                        if (propInfo != null)
                        {
                            propInfo.SetValue(entity, ParserValue(cell.Value, propInfo.PropertyType), null);
                            continue;
                        }

                    }
                    entityList.Add(entity);
                }
                catch (Exception e)
                {
                    // One bad cell drops its whole row, while the remaining rows still convert.
                    ErrorReportApi.SendClientErrorReport("sqlite: invalid cast." + e.Message + "query=" + query);
                }
            }


            return entityList.ToArray();
        }

        private object ParserValue(object value, Type toType)
        {
            
            // For int? the underlying type is int. innerType drives the conversion, while toType
            // still tells a Nullable target from a plain one.
            Type withoutNullableType = Nullable.GetUnderlyingType(toType);
            Type innerType =  withoutNullableType ?? toType;
            // SQL NULL becomes null for reference and Nullable types. Value types get a boxed zero
            // of their own type or false, because setting null on a value-type member would throw.
            if (value == null)
            {
                // NULLを入れようとするとInvalidCastExceptionが出るので処理をしっかり書く
                if (toType.IsClass || withoutNullableType != null)
                {
                    return null;
                }
                // An enum reports its underlying type's TypeCode, so a null cell for an enum
                // member falls into the integer cases and gets the enum's zero value.
                switch (Type.GetTypeCode(toType))
                {
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Single:
                        return Activator.CreateInstance(toType);
                    case TypeCode.Boolean:
                        return false;
                    default:
                        return null;
                }
            }
            // Integer cells: a bool target is true for any non-zero value, and an enum target is
            // converted by number. Byte and short are narrowed by a plain cast, so in the default
            // unchecked context 300 becomes 44. Other targets get the boxed int unchanged.
            if (value is int)
            {
                if (innerType == typeof(int))
                {
                    return value;
                }
                if (innerType == typeof(bool))
                {
                    return !((int)value == 0);
                }
                if (innerType.IsEnum)
                {
                    return Enum.ToObject(innerType, value);
                }
                if (innerType == typeof(byte))
                {
                    return (byte)(int)value;
                }
                if (innerType == typeof(short))
                {
                    return (short)(int)value;
                }
                if (innerType == typeof(string))
                {
                    return value.ToString();
                }
                return value;
            }
            // Real cells: a float target gets a narrowed value, a bool target is true for any
            // non-zero value, and other targets get the boxed double.
            if (value is double)
            {
                if (innerType == typeof(float))
                {
                    return (float)(double)value;
                }
                if (innerType == typeof(bool))
                {
                    return !((double)value == 0);
                }
                if (innerType == typeof(string))
                {
                    return value.ToString();
                }
                return value;
            }
            if (value is string)
            {
                if (innerType == typeof(string))
                {
                    return value;
                }
                // A numeric string such as "2" is taken as the enum's number. Other text is parsed
                // as a member name, and an unknown name throws, which drops the row.
                if (innerType.IsEnum)
                {
                    string strValue = (string)value;
                    int resultInt;
                    if (int.TryParse(strValue, out resultInt))
                    {
                        return Enum.ToObject(innerType, resultInt);
                    }
                    return Enum.Parse(innerType, strValue);
                }
                if (innerType == typeof(DateTime))
                {

                    // null対応
                    if (toType == typeof(DateTime?) && (string)value == "0000-00-00 00:00:00") {
                        return null;
                    }

                    // Parsing uses invariant format info, so the result does not depend on the
                    // device culture. A parse failure throws and drops the row.
                    return Convert.ToDateTime((string)value, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                }
                if (innerType == typeof(bool))
                {
                    // Null, empty and the exact text "0" give false; any other text, such as "1"
                    // or "abc", gives true.
                    string boolStr = (string)value;
                    if (string.IsNullOrEmpty(boolStr))
                    {
                        return false;
                    }
                    return boolStr != "0";
                }
                // The integer parses use the current culture and throw on non-numeric text. Float
                // and double use the invariant culture, so "1.5" reads the same on any device
                // locale.
                if (innerType == typeof(int))
                {
                    return int.Parse((string)value);
                }
                if (innerType == typeof(byte))
                {
                    return byte.Parse((string)value);
                }
                if (innerType == typeof(short))
                {
                    return short.Parse((string)value);
                }
                if (innerType == typeof(long))
                {
                    return long.Parse((string)value);
                }
                if (innerType == typeof(float))
                {
                    return float.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);
                }
                if (innerType == typeof(double))
                {
                    return double.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);
                }
                return value;
            }
            return value;
        }

    }
}
