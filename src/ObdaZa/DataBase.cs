/*
 * Wraps one entry of DataManager's id-to-object table. Constructing with a value registers it, and
 * constructing with only an id reads the current entry. Value reads from and writes to the manager
 * on every access.
 */
using UnityEngine;

namespace ObdaZa
{
    public class DataBase
    {
        string linkid;
        object _value;

        public DataBase() { }
        public DataBase(string id, object value)
        {
            linkid = id;
            Singleton<DataManager>.Instance.RegisterData(id, value);
        }

        public DataBase(string id)
        {
            linkid = id;
            _value = Singleton<DataManager>.Instance.GetData(linkid);
        }

        public object Value
        {
            // The getter asks the manager each time, so it sees a write made through another
            // DataBase with the same id.
            get { return Singleton<DataManager>.Instance.GetData(linkid); }
            set
            {
                _value = value;
                // Setting null removes the id from the manager's table, because UpdateData
                // unregisters an id when given null.
                Singleton<DataManager>.Instance.UpdateData(linkid, value);
            }
        }

    }
}
