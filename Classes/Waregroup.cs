/*
 * Holds one waregroup as returned by the web API, with Newtonsoft.Json filling the private fields
 * through their JsonProperty names. articleCount is not part of the JSON: RefreshGUI_Waregroup
 * resets it to zero and then counts the loaded articles whose waregroup ID equals this group's ID.
 */
using System;
using Newtonsoft.Json;

namespace GardaNia.Classes
{
    internal class Waregroup
    {
        public string Name => _name;
        public int articleCount { get; internal set; }

        public void Set_ID(int id) { _waregroupID = id; }
        public void Set_Name(string name) { _name = name; }
        public void Set_Created(DateTime created) { _created = created; }
        public void Set_Changed(DateTime changed) { _changed = changed; }
        public int Get_ID() { return _waregroupID; }
        public string GetName() { return _name; }
        public DateTime GetCreated() { return _created; }
        public DateTime GetChanged() { return _changed; }

        [JsonProperty("idwaregroups")]
        private int _waregroupID;
        [JsonProperty("name")]
        private string _name;
        [JsonProperty("created")]
        private DateTime _created;
        [JsonProperty("changed")]
        private DateTime _changed;
    }
}
