// Stand-in for xLua's LuaEnv over MoonSharp: scripts really run; require goes through AddLoader loaders, then package.path; CS.<full type name> reaches C# types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using MoonSharp.Interpreter;

namespace XLua
{
    public enum GenFlag { No = 0, GCOptimize = 1 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method)]
    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No) { }
    }

    public class LuaException : Exception
    {
        public LuaException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class LuaEnv
    {
        public delegate byte[] CustomLoader(ref string filepath);

        internal readonly Script script;
        readonly List<CustomLoader> loaders = new List<CustomLoader>();
        public LuaTable Global { get; }

        static LuaEnv()
        {
            // MoonSharp would take the UnityEngine stand-in for Unity and pick its Unity loader and limited platform.
            typeof(MoonSharp.Interpreter.Platforms.PlatformAutoDetector).GetField("m_AutoDetectionsDone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.SetValue(null, true);
            UserData.RegistrationPolicy = MoonSharp.Interpreter.Interop.InteropRegistrationPolicy.Automatic;
            foreach (var t in new[] { typeof(Action), typeof(UnityEngine.Events.UnityAction) })
                Script.GlobalOptions.CustomConverters.SetScriptToClrCustomConversion(DataType.Function, t, v => MakeDelegate(t, v.Function));
        }

        public LuaEnv()
        {
            script = new Script(CoreModules.Preset_Complete);
            script.Options.DebugPrint = s => UnityEngine.Debug.Log("LUA: " + s);
            Global = new LuaTable(script.Globals);
            var package = script.Globals.Get("package");
            if (package.Type != DataType.Table) { package = DynValue.NewTable(script); script.Globals["package"] = package; }
            package.Table["path"] = "./?.lua";
            if (package.Table.Get("loaded").Type != DataType.Table) package.Table["loaded"] = DynValue.NewTable(script);
            script.Globals["require"] = DynValue.NewCallback((c, a) => Require(a.AsType(0, "require", DataType.String).String));
            script.Globals["CS"] = Namespace("");
        }

        public void AddLoader(CustomLoader loader) => loaders.Add(loader);

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            try { return ToArray(script.DoString(chunk, env?.table, chunkName)); }
            catch (InterpreterException e) { throw new LuaException(e.DecoratedMessage ?? e.Message, e); }
        }

        public LuaTable NewTable() => new LuaTable(new Table(script));

        // MoonSharp collects with the .NET GC; there is no Lua heap to step.
        public void Tick() { }

        // MoonSharp holds no native state to free; the loaders are dropped so nothing is served after it.
        public void Dispose() => loaders.Clear();

        DynValue Require(string name)
        {
            Table package = script.Globals.Get("package").Table, loaded = package.Get("loaded").Table;
            DynValue got = loaded.Get(name);
            if (!got.IsNil()) return got;
            byte[] code = null;
            string chunkName = name;
            foreach (var loader in loaders)
            {
                string path = name;
                if ((code = loader(ref path)) != null) { chunkName = path; break; }
            }
            if (code == null)
                foreach (var pattern in (package.Get("path").CastToString() ?? "").Split(';'))
                {
                    string file = pattern.Replace("?", name.Replace('.', '/'));
                    if (pattern.Length > 0 && File.Exists(file)) { code = File.ReadAllBytes(file); chunkName = file; break; }
                }
            if (code == null) throw new ScriptRuntimeException("module '" + name + "' not found");
            DynValue fn = script.LoadString(Encoding.UTF8.GetString(code).TrimStart('\uFEFF'), null, chunkName);
            DynValue result = script.Call(fn, name);
            if (result.IsNil() && loaded.Get(name).IsNil()) result = DynValue.True;
            else if (result.IsNil()) result = loaded.Get(name);
            loaded.Set(name, result);
            return result;
        }

        // A table standing for a namespace: indexing it yields the C# type of that full name, or the next namespace level.
        DynValue Namespace(string prefix)
        {
            var ns = new Table(script) { MetaTable = new Table(script) };
            ns.MetaTable["__index"] = DynValue.NewCallback((c, a) =>
            {
                string full = prefix + a[1].CastToString();
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(asm => asm.GetType(full)).FirstOrDefault(x => x != null);
                DynValue v = type != null ? TypeTable(type) : Namespace(full + ".");
                a[0].Table.Set(a[1], v);
                return v;
            });
            return DynValue.NewTable(ns);
        }

        // A type reached through CS: its static members, and a call constructs an instance as in xLua.
        DynValue TypeTable(Type type)
        {
            DynValue statics = UserData.CreateStatic(type);
            var t = new Table(script) { MetaTable = new Table(script) };
            t.MetaTable["__index"] = statics;
            t.MetaTable["__newindex"] = statics;
            t.MetaTable["__call"] = DynValue.NewCallback((c, a) =>
                c.Call(statics.UserData.Descriptor.Index(script, null, DynValue.NewString("__new"), true), a.GetArray(1)));
            return DynValue.NewTable(t);
        }

        internal static object[] ToArray(DynValue v)
        {
            if (v.Type == DataType.Tuple) return v.Tuple.Select(x => ToClr(x, typeof(object))).ToArray();
            return v.IsVoid() ? new object[0] : new[] { ToClr(v, typeof(object)) };
        }

        internal static object ToClr(DynValue v, Type type)
        {
            if (v.IsNil()) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (v.Type == DataType.Table && (type == typeof(LuaTable) || type == typeof(object))) return new LuaTable(v.Table);
            if (v.Type == DataType.Function && (type == typeof(LuaFunction) || type == typeof(object))) return new LuaFunction(v.Function);
            if (v.Type == DataType.Function && typeof(Delegate).IsAssignableFrom(type)) return MakeDelegate(type, v.Function);
            return type == typeof(object) ? v.ToObject() : v.ToObject(type);
        }

        // Builds a delegate of the given type whose body calls the Lua function and converts its result.
        internal static Delegate MakeDelegate(Type type, Closure fn)
        {
            // A Lua function is turned into any delegate type here; xLua converts only to delegate
            // types marked [CSharpCallLua].
            var invoke = type.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
            Expression call = Expression.Call(Expression.Constant(new LuaFunction(fn)), typeof(LuaFunction).GetMethod(nameof(LuaFunction.Invoke), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance),
                args, Expression.Constant(invoke.ReturnType, typeof(Type)));
            if (invoke.ReturnType != typeof(void)) call = Expression.Convert(call, invoke.ReturnType);
            return Expression.Lambda(type, call, ps).Compile();
        }
    }

    public class LuaFunction
    {
        internal readonly Closure fn;
        internal LuaFunction(Closure fn) { this.fn = fn; }

        public object[] Call(params object[] args) => LuaEnv.ToArray(Run(args));

        internal object Invoke(object[] args, Type returnType)
        {
            DynValue r = Run(args);
            if (returnType == typeof(void)) return null;
            return LuaEnv.ToClr(r.Type == DataType.Tuple ? (r.Tuple.Length > 0 ? r.Tuple[0] : DynValue.Nil) : r, returnType);
        }

        DynValue Run(object[] args)
        {
            try { return fn.Call(args.Select(a => a is LuaTable t ? DynValue.NewTable(t.table) : a is LuaFunction f ? DynValue.NewClosure(f.fn) : DynValue.FromObject(fn.OwnerScript, a)).ToArray()); }
            catch (InterpreterException e) { throw new LuaException(e.DecoratedMessage ?? e.Message, e); }
        }
    }
}
