/*
 * Copies each key and value pair a LuaDictTable enumerates into a new Hashtable; keys added to the
 * table later do not appear in it.
 */
using System.Collections;
using LuaInterface;

namespace DS.Extension {
    public static class LuaTableExtension {
        public static Hashtable ToHashtable(this LuaDictTable table) {
            Hashtable hashtable = new Hashtable();
            foreach (DictionaryEntry entry in table) {
                hashtable[entry.Key] = entry.Value;
            }
            return hashtable;
        }
    }
}
