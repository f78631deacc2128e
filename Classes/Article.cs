/*
 * Holds one article record as returned by the web API: Newtonsoft.Json fills the private fields
 * through their JsonProperty names, such as "idarticles" and "waregroup", even though the fields
 * are private. The fields without that attribute are never read from JSON and stay null until
 * their Set_ methods are called: the waregroup name and the two local image paths. The main window
 * fills the waregroup name after matching the waregroup ID against the loaded waregroups. The
 * read-only properties expose part of the record for display, and the Get_/Set_ methods cover the
 * rest.
 */
using System;
using Newtonsoft.Json;

namespace GardaNia.Classes
{
    public class Article
    {
        /// <summary>
        /// These expression-bodied properties have no setter, so Newtonsoft.Json writes values only
        /// through the attributed fields below and never through these.
        /// </summary>
        public string Name => _name;
        public string WaregroupName => _waregroupName;
        public double Size => _size;
        public double Weight => _weight;
        public double Price => _price;
        public string LocalImagePathFront => _localImagePathFront;
        public string LocalImagePathBack => _localImagePathBack;


        public void Set_ID(int id) { _articleID = id; }
        public void Set_Name(string name) { _name = name; }
        public void Set_WaregroupID(int id) { _waregroupID = id; }
        public void Set_Size(double size) { _size = size; }
        public void Set_Weight(double weight) { _weight = weight; }
        public void Set_Price(double price) { _price = price; }
        public void Set_Stock(int stock) { _stock = stock; }
        public void Set_Created(DateTime created) { _created = created; }
        public void Set_Changed(DateTime changed) { _changed = changed; }
        public void Set_WaregroupName(string name) { _waregroupName = name; }
        public void Set_LocalImagePathFront(string path) { _localImagePathFront = path; }
        public void Set_LocalImagePathBack(string path) { _localImagePathBack = path; }


        public int Get_ID() { return _articleID; }
        public string Get_Name() { return _name; }
        public int Get_WaregroupID() { return _waregroupID; }
        public double Get_Size() { return _size; }
        public double Get_Weight() { return _weight; }
        public int Get_Stock() { return _stock; }
        public DateTime Get_Created() { return _created; }
        public DateTime Get_Changed() { return _changed; }


        [JsonProperty("idarticles")]
        private int _articleID;
        [JsonProperty("name")]
        private string _name;
        /// <summary>
        /// Filled by RefreshGUI_Waregroup, which copies the name of the waregroup whose ID equals
        /// _waregroupID. It stays null when no loaded waregroup matches.
        /// </summary>
        private string _waregroupName;
        [JsonProperty("waregroup")]
        private int _waregroupID;
        [JsonProperty("size")]
        private double _size;
        [JsonProperty("weight")]
        private double _weight;
        [JsonProperty("price")]
        private double _price;
        [JsonProperty("stock")]
        private int _stock;
        [JsonProperty("created")]
        private DateTime _created;
        [JsonProperty("changed")]
        private DateTime _changed;

        private string _localImagePathFront;
        private string _localImagePathBack;
    }
}
