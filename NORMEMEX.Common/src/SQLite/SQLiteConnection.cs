/*
 * Runs queries through the native libsc binding and maps each row to an object. The constructor
 * already connects, and Open connects again with the same options. Query clears the shared row
 * buffer and lets _QueryCallback append every row string the native call reports. It throws on a
 * non-zero status, then hands each row to SQLiteRowObject<T> for parsing.
 */
using NORMEMEX.Common.SC;
using System;
using System.Collections.Generic;
using System.Text;

namespace NORMEMEX.Common.SQLite
{
    public class SQLiteConnection
    {
        SQLiteConnectionString options { get; set; }

        List<String> rows {  get; set; }

        IntPtr _connection = IntPtr.Zero;
        
        public SQLiteConnection(SQLiteConnectionString options) {

            rows = new List<string>();
            this.options = options;
            _connection = NativeSC.Connect(options.path, options.key);

        }

        public void Open()
        {
            _connection = NativeSC.Connect(options.path, options.key);
        }

        public List<T> Query<T>(string sql) where T : class
        { 
            List<T> result = new List<T>();
            StringBuilder sb = new StringBuilder(1024);
            rows.Clear();
            int ret = NativeSC.Query(_connection, sql, _QueryCallback, sb);
            // Any non-zero native result raises an error carrying the code and native message.
            if (ret != 0) {

                throw new InvalidOperationException("SQLite query failed with code " + ret + ": " + sb.ToString());
            }

            rows.ForEach(row =>
            {
                var rowObj = new SQLiteRowObject<T>(row);
                var temp = rowObj.Parse();
                result.Add(temp);
            });

            return result;
        }

        private void _QueryCallback(IntPtr row) { 
            
            // Row text is read as an ANSI string and kept in order of arrival.
            string rowStr = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(row);
            rows.Add(rowStr);
        }

        public void Close() {
            NativeSC.Close(_connection);
        }
    }
}
