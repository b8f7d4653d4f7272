// Stand-in for SimpleSQL (SimpleSQLManager), on sqlite-net-pcl
using System.IO;
using SQLite;
using UnityEngine;

namespace SimpleSQL
{
    // sqlite-net maps only its own PrimaryKeyAttribute (exact type) as the key, but it honours subclasses of
    // its IndexedAttribute: the key column gets a unique index, so a second row with the same key is refused.
    public class PrimaryKeyAttribute : UniqueAttribute { }

    public class SimpleSQLManager : MonoBehaviour
    {
        public string databaseFile;

        SQLiteConnection _db;

        SQLiteConnection Db
        {
            get
            {
                if (_db == null)
                    _db = new SQLiteConnection(Path.Combine(Engine.DataPath, string.IsNullOrEmpty(databaseFile) ? name + ".db" : databaseFile));
                return _db;
            }
        }

        public void CreateTable<T>() { Db.CreateTable<T>(); }
        public TableQuery<T> Table<T>() where T : new() { return Db.Table<T>(); }
        public int Execute(string query, params object[] args) { return Db.Execute(query, args); }
        public void BeginTransaction() { Db.BeginTransaction(); }
        public void Commit() { Db.Commit(); }

        void OnDestroy()
        {
            if (_db != null) _db.Close();
            _db = null;
        }
    }
}
