/*
 * Fills a T from one row string of newline-separated name=value pairs, using reflection. ObjT is
 * created on first use through the parameterless constructor and reused by later Parse calls.
 * Parse matches each pair to the public property with the same name, case-sensitive, and sets
 * string, int or bool properties. Other types and unknown names are skipped.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security;

namespace NORMEMEX.Common.SQLite
{
    public sealed class SQLiteRowObject<T>
    {

        private string ColumnsValue { get; set; }

        private T? _objT = default(T);
        public T ObjT
        {
            get
            {
                if (_objT == null)
                    _objT = Activator.CreateInstance<T>();
                return _objT;
            }
            set
            {
                _objT = value;
            }
        }

        public SQLiteRowObject(string value) {
            this.ColumnsValue = value;
        }

        public T Parse() {

            var cols = this.ColumnsValue.Split('\n').ToList();
            foreach (var c in cols)
            {
                // Splits at the first '=', so "Note=a=b" sets Note to "a=b".
                int index = c.IndexOf('=');
                if (index == -1)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine($"Data Format is not correct.");
                    Console.ResetColor();
                    // A line without '=' ends parsing: earlier pairs stay set and later ones are
                    // dropped. A trailing newline gives such an empty last line.
                    break;
                }
                string columnName = c.Substring(0, index);
                string columnValue = c.Substring(index + 1);

                ObjT?.GetType().GetProperties().ToList().ForEach(prop =>
                {
                    if (columnName == prop.Name)
                    {
                        if (prop.PropertyType == typeof(string))
                        {
                            ObjT?.GetType().GetProperty(prop.Name)?.SetValue(ObjT, columnValue);
                            return;
                        }

                        if (prop.PropertyType == typeof(int))
                        {
                            // Convert.ToInt32 throws FormatException on non-numeric text.
                            ObjT?.GetType().GetProperty(prop.Name)?.SetValue(ObjT, Convert.ToInt32(columnValue));
                            return;
                        }

                        if (prop.PropertyType == typeof(bool))
                        {
                            // Only the number 1 gives true; "0" or "2" gives false.
                            ObjT?.GetType().GetProperty(prop.Name)?.SetValue(ObjT, Convert.ToInt32(columnValue) == 1);
                            return;
                        }

                    }
                });
            }

            return ObjT;
        }
    }
}
