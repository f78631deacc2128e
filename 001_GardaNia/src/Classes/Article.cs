namespace GardaNia.Classes
{
    /// <summary>
    /// Catalogue article; Price is read as a property, the other values through Get_ methods.
    /// </summary>
    public class Article
    {
        public string Name { get; }
        public string WaregroupName { get; }
        public double Size { get; }
        public double Weight { get; }
        public double Price { get; }

        public void Set_ID(int id) { }
        public void Set_Name(string name)
        {
            
        }

        public void Set_WaregroupID(int id)
        {
            
        }

        public void Set_Size(double size)
        {
            
        }

        public void Set_Weight(double weight)
        {
            
        }

        public void Set_Price(double price)
        {
            
        }

        public void Set_Stock(int stock)
        {
            
        }

        public void Set_Created(DateTime created)
        {
            
        }

        public void Set_Changed(DateTime changed)
        {
            
        }

        public int Get_ID() { return 0; }
        public string Get_Name() { return null; }
        public int Get_WaregroupID() { return 0;  }    
        public double Get_Size() { return 0; }
        public double Get_Weight() { return 0; }
        public int Get_Stock() { return 0; }
        public DateTime Get_Created() { return default; }
        public DateTime Get_Changed() { return default; }
    }

}
