namespace GardaNia.Classes
{
    /// <summary>
    /// Product group; articleCount decides whether the group may be deleted.
    /// </summary>
    internal class Waregroup
    {

        public string Name { get; }
        public int articleCount { get; }

        public void Set_ID(int id) { }
        public void Set_Name(string name) { }
        public void Set_Created(DateTime created)
        {

        }

        public void Set_Changed(DateTime changed)
        {

        }

        public int Get_ID() { return 0; }
        public string GetName() { return null; }
        public DateTime GetCreated() { return default; }
        public DateTime GetChanged() { return default; }
    }

}
