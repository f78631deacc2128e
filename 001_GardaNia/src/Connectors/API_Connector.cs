using GardaNia.Classes;

namespace GardaNia.Connectors
{
    /// <summary>
    /// Backend access for groups and articles; every list it returns may be null.
    /// </summary>
    internal class API_Connector
    {
        // GETTERS
        public List<Waregroup> Get_Waregroups() { return null; }
        public List<Article> Get_Articles() { return null; }

        // INSERT
        public async Task<int> Insert_NewArticle(string name, int waregroupID, double size, double price, double weight) { return 0;}
        public void Delete_Article(int articleID) { }

        public void Insert_Waregroup(string waregroupName)
        {
            
        }

        public void Edit_Waregroup(int waregroupID, string newName)
        {
            
        }

        public void Delete_Waregroup(int waregroupID)
        {
            
        }
    }
}
