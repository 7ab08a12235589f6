/*
 * Carries a database path and key for SQLiteConnection; the one-argument constructor leaves key
 * null.
 */
namespace NORMEMEX.Common.SQLite
{
    public class SQLiteConnectionString
    {
        public string path {  get; set; }
        public string key { get; set; }

        public SQLiteConnectionString(string path) { 
        
            this.path = path;
            this.key = null;
        }

        public SQLiteConnectionString(string path, string key) { 
        
            this.path = path;   
            this.key = key;
        }
    }
}
