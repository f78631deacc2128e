/*
 * Integration tests drive API_Connector against the shop service that ShopApiFixture starts once
 * for this class, plus one JSON test that needs no service. The tests that write create their own
 * rows under a fresh GUID name or a returned ID and look them up only by those, so they do not
 * depend on data left by the other tests. Reads go through the async getters, while inserts, edits
 * and deletes are called directly.
 */
using GardaNia.Classes;
using GardaNia.Connectors;
using Newtonsoft.Json;

namespace GardaNia.Tests
{
    public class ApiConnectorTests : IClassFixture<ShopApiFixture>
    {
        private readonly API_Connector _api = new();

        /// <summary>
        /// Single throws if the ID is missing or appears twice, so this also checks that the insert
        /// produced a unique ID.
        /// </summary>
        private async Task<Article> ArticleWithID(int id)
        {
            return (await _api.Get_Articles()).Single(article => article.Get_ID() == id);
        }

        [Fact]
        public async Task Group_added_renamed_and_deleted_is_seen_so_in_GetWaregroups()
        {
            string name = "Gruppe " + Guid.NewGuid();
            _api.Insert_Waregroup(name);
            // The GUID in the name lets Single find exactly this group, even when earlier tests
            // left other groups in the running service.
            int id = (await _api.GetWaregroups()).Single(waregroup => waregroup.GetName() == name).Get_ID();

            _api.Edit_Waregroup(id, name + " neu");
            Assert.Equal(name + " neu", (await _api.GetWaregroups()).Single(waregroup => waregroup.Get_ID() == id).GetName());

            _api.Delete_Waregroup(id);
            Assert.DoesNotContain(await _api.GetWaregroups(), waregroup => waregroup.Get_ID() == id);
        }

        [Fact]
        public void Shop_rows_deserialize_into_Article_and_Waregroup_with_their_values()
        {
            // Keys are the service's lowercase column names; the weight arrives as the integer 340
            // and must still read back as the double 340.0.
            Article article = JsonConvert.DeserializeObject<List<Article>>("[{\"idarticles\":7,\"name\":\"Vase\",\"waregroup\":3,\"size\":12.5,\"weight\":340,\"price\":19.99,\"stock\":2}]")!.Single();
            Assert.Equal((7, "Vase", 3, 12.5, 340.0, 19.99, 2), (article.Get_ID(), article.Get_Name(), article.Get_WaregroupID(), article.Get_Size(), article.Get_Weight(), article.Price, article.Get_Stock()));

            Waregroup waregroup = JsonConvert.DeserializeObject<List<Waregroup>>("[{\"idwaregroups\":3,\"name\":\"Vasen\"}]")!.Single();
            Assert.Equal((3, "Vasen"), (waregroup.Get_ID(), waregroup.GetName()));
        }

        [Fact]
        public async Task Inserted_article_comes_back_with_its_values_under_the_returned_id()
        {
            // Insert_NewArticle takes price before weight (19.99, then 340), the reverse of
            // Update_Article below.
            int id = await _api.Insert_NewArticle("Vase", 3, 12.5, 19.99, 340);

            Article article = await ArticleWithID(id);
            Assert.Equal(("Vase", 3, 12.5, 19.99, 340.0), (article.Get_Name(), article.Get_WaregroupID(), article.Get_Size(), article.Price, article.Get_Weight()));
        }

        [Fact]
        public async Task Update_Article_changes_the_article_and_is_false_for_an_unknown_id()
        {
            int id = await _api.Insert_NewArticle("Topf", 1, 10, 5, 200);

            // Here weight comes before price: 400 is the weight and 9.5 is the price, as the
            // assertion that follows confirms.
            Assert.True(_api.Update_Article(id, "Topf groß", 2, 20, 400, 9.5));
            Article article = await ArticleWithID(id);
            Assert.Equal(("Topf groß", 2, 20.0, 400.0, 9.5), (article.Get_Name(), article.Get_WaregroupID(), article.Get_Size(), article.Get_Weight(), article.Price));

            // int.MaxValue is taken to be an ID the service never issued, so the update must
            // report false instead of throwing.
            Assert.False(_api.Update_Article(int.MaxValue, "Topf", 1, 10, 200, 5));
        }

        [Fact]
        public async Task Delete_Article_removes_it()
        {
            int id = await _api.Insert_NewArticle("Schale", 1, 8, 4, 150);

            _api.Delete_Article(id);

            Assert.DoesNotContain(await _api.Get_Articles(), article => article.Get_ID() == id);
        }
    }
}
