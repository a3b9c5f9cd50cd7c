// Stand-in for SimpleSQL's SimpleSQLManager: a real SQLite file (persistentDataPath/workingName) through sqlite-net.
using System.Collections.Generic;
using System.IO;
using SQLite;
using UnityEngine;

namespace SimpleSQL
{
    public class SimpleSQLManager : MonoBehaviour
    {
        // File name of the working database under Application.persistentDataPath.
        public string workingName = "database";
        // When set, copied to the working file the first time the database is opened and the file is missing.
        public TextAsset databaseFile;

        SQLiteConnection connection;

        SQLiteConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    string path = Path.Combine(Application.persistentDataPath, workingName);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (!File.Exists(path) && databaseFile != null) File.WriteAllBytes(path, databaseFile.bytes);
                    connection = new SQLiteConnection(path);
                }
                return connection;
            }
        }

        public List<T> Query<T>(string sql, params object[] args) where T : new() => Connection.Query<T>(sql, args);
        public int Execute(string sql, params object[] args) => Connection.Execute(sql, args);
        public void BeginTransaction() => Connection.BeginTransaction();
        public void Commit() => Connection.Commit();

        public void Close()
        {
            connection?.Close();
            connection = null;
        }

        void OnApplicationQuit() => Close();
    }
}
