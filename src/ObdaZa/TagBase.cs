/*
 * Parses and rebuilds a tag string of entries joined by '&', each a 'key|value' pair of ushort
 * numbers, into a table that maps a type group to one type id. The group of a TypeBase is its id
 * rounded down to a multiple of 100, so each group holds one type and adding a type replaces the
 * earlier one of its group. ToString writes the table back in the same form with a leading '&',
 * which the constructor skips as an empty entry.
 */
using System;
using System.Collections.Generic;

namespace ObdaZa
{
    public class TagBase
    {

        Dictionary<ushort, ushort> typelist = new Dictionary<ushort, ushort>();
        public TagBase(string tags)
        {

            // Example: "&100|102&200|201" yields keys 100 and 200 with values 102 and 201, and a
            // repeated key keeps its last value. An entry without '|' or with a non-number throws.
            string[] result = tags.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
            for (ushort i = 0; i < result.Length; i++)
            {
                string[] kv = result[i].Split('|');
                typelist[Convert.ToUInt16(kv[0])] = Convert.ToUInt16(kv[1]);
            }
        }
        public void AddType(TypeBase type)
        {
            // A type id already stored as any value is not added again.
            if (typelist.ContainsValue(type.typeID))
            {
                return;
            }
            ushort key = (ushort)type.getTypeID();

            if (typelist.ContainsKey(key))
            {
                // An existing type of the same group is replaced, e.g. adding 105 where 100 maps
                // to 102 makes it map to 105.
                typelist[key] = type.typeID;
            }
            else
            {
                typelist.Add(key, type.typeID);
            }
        }

        public void DelType(TypeBase type)
        {
            // Removes the whole group entry, and only when this exact type id is stored somewhere
            // in the table.
            if (typelist.ContainsValue(type.typeID))
            {
                typelist.Remove((ushort)type.getTypeID());
            }
        }

        public bool hasType(ushort typeID)
        {
            if (typelist.ContainsValue(typeID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the stored type of the group, or the group id itself when the group has no
        /// entry.
        /// </summary>
        public ushort GetOneType(TypeID typeID)
        {
            if (typelist.ContainsKey((ushort)typeID))
            {
                return typelist[(ushort)typeID];
            }
            return (ushort)typeID;
        }

        public override string ToString()
        {
            string str = string.Empty;
            foreach (var item in typelist)
            {
                str += "&" + item.Key + "|" + item.Value;
            }
            return str;
        }
    }

    public class TypeBase
    {

        public ushort typeID;

        public TypeBase(ushort id)
        {
            typeID = id;
        }

        public TypeID getTypeID()
        {
            // Integer division rounds down, e.g. 345 / 100 * 100 gives 300.
            return (TypeID)(typeID / 100 * 100);
        }
    }
}
