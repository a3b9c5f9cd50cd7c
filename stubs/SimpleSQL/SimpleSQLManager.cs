// Stand-in for SimpleSQL's SimpleSQLManager: a real SQLite file (persistentDataPath/workingName) through sqlite-net.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SQLite;
using UnityEngine;

namespace SimpleSQL
{
    public class SimpleSQLManager : MonoBehaviour
    {
        // File name of the working database under Application.persistentDataPath.
        public string workingName = "database";
        // When set (a database, or an SQL script that creates one), copied to the working file the first time the database is opened and the file is missing.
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
                    bool missing = !File.Exists(path);
                    if (missing && databaseFile != null && IsDatabase(databaseFile.bytes)) File.WriteAllBytes(path, databaseFile.bytes);
                    connection = new SQLiteConnection(path);
                    // A shipped SQL script stands for the shipped database: run it to create the working file.
                    if (missing && databaseFile != null && !IsDatabase(databaseFile.bytes))
                        foreach (var statement in Regex.Replace(databaseFile.text, "--[^\\n]*", "").Split(';'))
                            if (statement.Trim().Length > 0) connection.Execute(statement);
                }
                return connection;
            }
        }

        static bool IsDatabase(byte[] bytes) => bytes.Length >= 16 && Encoding.ASCII.GetString(bytes, 0, 15) == "SQLite format 3";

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
        void OnDestroy() => Close();
    }
}
