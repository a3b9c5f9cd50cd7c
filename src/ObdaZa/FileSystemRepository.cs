using System;
using System.IO;

namespace ObdaZa
{
    /// <summary>
    /// Repository for data stored as objects on the file system, one serialized object per file.
    /// Notes: This repository only supports uuid keys.
    /// </summary>
    /// <typeparam name="T">Type of the repository</typeparam>
    public class FileSystemRepository<T> : IRepository<T> where T : class, new()
    {
        public FileSystemRepository(string pathToDataDiretory, ISerializer serializer = null)
        {
            // Each type gets its own subfolder, e.g. "/data" with T named Order gives
            // "/data/Order".
            this.DataDiretory = Path.Combine(pathToDataDiretory, typeof(T).Name);
            // The XML serializer is used when none is passed.
            this.Serializer = serializer != null ? serializer : SerializerXml.instance;
            // The folder is created once, at construction.
            if (!Directory.Exists(this.DataDiretory))
            {
                Directory.CreateDirectory(this.DataDiretory);
            }
        }

        public string DataDiretory { get; private set; }

        protected ISerializer Serializer { get; set; }

        /// <summary>
        /// Inserts an object into the repository.
        /// </summary>
        /// <param name="instance">Instance</param>
        public void Insert(T instance)
        {
            try
            {
                // Every insert gets a new random Guid as its name, so inserts never share a file
                // and the instance's own key is not used.
                string filename = this.GetFilename(Guid.NewGuid());

                // Guards against a name collision instead of overwriting an existing file.
                if (File.Exists(filename))
                {
                    throw new Exception("Attempting to insert an object which already exists. Filename=" + filename);
                }

                string output = this.Serializer.Serialize<T>(instance, true);

                // StreamWriter creates the file and writes UTF-8 without a byte-order mark.
                using (StreamWriter sw = new StreamWriter(filename))
                {
                    sw.Write(output);
                }
            }
            catch (Exception exc)
            {
                // The rethrown exception is a plain Exception whose message is the original's full
                // text, including its type and stack trace.
                throw new Exception(exc.ToString());
            }
        }

        /// <summary>
        /// Get a filename for the file based on the key for the object.
        /// </summary>
        /// <param name="key">GUID key of the object</param>
        /// <returns>Filename</returns>
        private string GetFilename(object key)
        {
            // Files sit directly in DataDiretory, named from key.ToString().
            return Path.Combine(this.DataDiretory, string.Format("{0}{1}", key.ToString(), ".xml"));
        }
    }
}
