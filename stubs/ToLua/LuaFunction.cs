// Stand-in for ToLua's LuaFunction, LuaTable and LuaDictTable (LuaInterface), over KeraLua.
using System;
using System.Collections;
using System.Collections.Generic;
using KeraLua;

namespace LuaInterface
{
    public abstract class LuaBaseRef : IDisposable
    {
        protected LuaState state;
        internal readonly int Ref;

        internal LuaBaseRef(LuaState s, int r)
        {
            state = s;
            Ref = r;
        }

        internal LuaState Live()
        {
            if (state == null || state.Disposed) throw new LuaException(GetType().Name + " has been disposed");
            return state;
        }

        public void Dispose()
        {
            if (state != null && !state.Disposed) state.L.Unref(LuaRegistry.Index, Ref);
            state = null;
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        int top;

        internal LuaFunction(LuaState s, int r) : base(s, r) { }

        public void Call() => Live().Call(Ref, false);
        public void Call<T1>(T1 a) => Live().Call(Ref, false, a);
        public void Call<T1, T2>(T1 a, T2 b) => Live().Call(Ref, false, a, b);
        public void Call<T1, T2, T3>(T1 a, T2 b, T3 c) => Live().Call(Ref, false, a, b, c);

        public void BeginPCall() => top = Live().Begin(Ref);
        public void Push(object o) => Live().PushVar(state.L, o);
        /// <summary>
        /// Unlike ToLua, where PCall leaves the results on the stack to be read until EndPCall,
        /// this stub asks for no results and restores the stack itself, so EndPCall has nothing
        /// left to do.
        /// </summary>
        public void PCall() => Live().End(top, false);
        public void EndPCall() { }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(LuaState s, int r) : base(s, r) { }

        public object this[string key]
        {
            get
            {
                var l = Live().L;
                l.RawGetInteger(LuaRegistry.Index, Ref);
                l.PushString(key);
                l.RawGet(-2);
                object o = state.ToVar(l, -1);
                l.Pop(2);
                return o;
            }
            set
            {
                var l = Live().L;
                l.RawGetInteger(LuaRegistry.Index, Ref);
                l.PushString(key);
                state.PushVar(l, value);
                l.RawSet(-3);
                l.Pop(1);
            }
        }

        public LuaDictTable ToDictTable()
        {
            var l = Live().L;
            var d = new LuaDictTable();
            l.RawGetInteger(LuaRegistry.Index, Ref);
            l.PushNil();
            while (l.Next(-2))
            {
                d.items.Add(new DictionaryEntry(state.ToVar(l, -2), state.ToVar(l, -1)));
                l.Pop(1);
            }
            l.Pop(1);
            return d;
        }
    }

    public class LuaDictTable : IEnumerable<DictionaryEntry>
    {
        internal readonly List<DictionaryEntry> items = new List<DictionaryEntry>();
        public int Count => items.Count;
        public IEnumerator<DictionaryEntry> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
