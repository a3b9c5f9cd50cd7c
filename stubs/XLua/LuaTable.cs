// Stand-in for xLua's LuaTable: a handle on a MoonSharp table with typed Get/Set.
using System;
using MoonSharp.Interpreter;

namespace XLua
{
    public class LuaTable : IDisposable
    {
        internal readonly Table table;
        internal LuaTable(Table table) { this.table = table; }

        DynValue Key(object key) => DynValue.FromObject(table.OwnerScript, key);
        DynValue ToDyn(object o) => o is LuaTable t ? DynValue.NewTable(t.table) : o is LuaFunction f ? DynValue.NewClosure(f.fn) : DynValue.FromObject(table.OwnerScript, o);

        public void Set<TKey, TValue>(TKey key, TValue value) => table.Set(Key(key), ToDyn(value));
        public TValue Get<TValue>(string key) => (TValue)LuaEnv.ToClr(table.Get(key), typeof(TValue));
        public void Get<TKey, TValue>(TKey key, out TValue value) => value = (TValue)LuaEnv.ToClr(table.Get(Key(key)), typeof(TValue));
        public void SetMetaTable(LuaTable metaTable) => table.MetaTable = metaTable?.table;

        // The table lives on in Lua as long as Lua refers to it; the handle holds nothing to free.
        public void Dispose() { }
    }
}
