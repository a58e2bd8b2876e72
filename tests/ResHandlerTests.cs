/*
 * Requests resources from res.aspx by name. Embedded files get a content type from their extension
 * and are cached publicly for a day, while NoCache=1 switches to no-cache with an Expires time
 * already past. The .dbi session image is returned once and is empty after that. An unknown
 * extension fails with status 500.
 */
using System.Net;
using Xunit;

namespace RentaVan.Web.Controls.Tests
{
    [Collection("Example site")]
    public class ResHandlerTests : IDisposable
    {
        readonly Visitor _visitor;

        public ResHandlerTests(ExampleSite site)
        {
            _visitor = new Visitor(site);
        }

        public void Dispose() => _visitor.Dispose();

        [Theory]
        [InlineData("icon_refresh.png", "image/x-png")]
        [InlineData("icon_page_next2.gif", "image/gif")]
        [InlineData("ERMGrid.js", "text/javascript")]
        [InlineData("ERMGrid.css", "text/css")]
        [InlineData("ERMGB.css", "text/css")]
        public async Task Serves_embedded_resources_cached_for_a_day_unless_told_not_to(string name, string contentType)
        {
            var cached = _visitor.Get("res.aspx?Res=" + name);
            Assert.Equal(HttpStatusCode.OK, cached.StatusCode);
            Assert.Equal(contentType, cached.Content.Headers.ContentType.MediaType);
            Assert.NotEmpty(await cached.Content.ReadAsByteArrayAsync());
            Assert.True(cached.Headers.CacheControl.Public);
            // The 23-hour bound leaves room for time spent in the request and for clock
            // differences between the test and the server.
            Assert.True(cached.Content.Headers.Expires > DateTimeOffset.UtcNow.AddHours(23));

            var fresh = _visitor.Get("res.aspx?Res=" + name + "&NoCache=1");
            Assert.True(fresh.Headers.CacheControl.NoCache);
            Assert.True(fresh.Content.Headers.Expires < DateTimeOffset.UtcNow);
        }

        [Fact]
        public async Task Session_image_is_served_once()
        {
            var first = _visitor.Get("res.aspx?Res=VanPhoto.dbi");
            Assert.Equal("image/*", first.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, (await first.Content.ReadAsByteArrayAsync()).Take(4));
            // The second request for the same session image returns an empty body.
            Assert.Empty(await _visitor.Get("res.aspx?Res=VanPhoto.dbi").Content.ReadAsByteArrayAsync());
        }

        [Fact]
        public void Unknown_resource_type_fails()
        {
            Assert.Equal(HttpStatusCode.InternalServerError, _visitor.Get("res.aspx?Res=notes.txt").StatusCode);
        }
    }
}
