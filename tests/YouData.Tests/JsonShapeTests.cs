/*
 * Checks that Json.NET reads the JSON shapes of search results and chapter lists. Lowercase keys
 * map onto the library's properties, and search entries without an md key are dropped.
 */
using Newtonsoft.Json;
using Xunit;
using YouData;

namespace YouData.Tests
{
    public class JsonShapeTests
    {
        [Fact]
        public void searchResult_drops_entries_without_md()
        {
            // Only the first of the two entries carries md, so a single result with MD m1 is
            // expected, and pagetotal 3 becomes PageCount.
            searchResult result = JsonConvert.DeserializeObject<searchResult>("{\"pagetotal\":3,\"list\":[{\"md\":\"m1\",\"book\":\"甲\"},{\"book\":\"乙\"}]}");

            Assert.Equal(3, result.PageCount);
            Assert.Equal("m1", Assert.Single(result.ResultList).MD);
        }

        [Fact]
        public void HtmlJson_and_DetailList_read_detail_lists()
        {
            // In a page the chapter list sits under list.detail, and in a DetailList it sits at
            // the top level. Either way, name, cmd and url fill Title, CMD and Url.
            HtmlJson page = JsonConvert.DeserializeObject<HtmlJson>("{\"html\":\"<p>\",\"list\":{\"detail\":[{\"name\":\"第一章\",\"cmd\":\"c1\",\"url\":\"u1\"}]}}");
            DetailList list = JsonConvert.DeserializeObject<DetailList>("{\"detail\":[{\"cmd\":\"c2\"}]}");

            Assert.Equal("<p>", page.html);
            ChapterBasic chapter = Assert.Single(page.list.ChapterList);
            Assert.Equal(new[] { "第一章", "c1", "u1" }, new[] { chapter.Title, chapter.CMD, chapter.Url });
            Assert.Equal("c2", Assert.Single(list.ChapterList).CMD);
        }
    }
}
