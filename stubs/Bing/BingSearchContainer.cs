// Stand-in for the generated client of the retired Bing Search (DataMarket) OData service, which
// is not shipped with the project. It holds only what Bing.BingApi calls: the container, its
// Image query and the two result types. The query is a plain WCF Data Services query against the
// service root it is given.
using System;
using System.Data.Services.Client;

namespace Bing
{
    public class BingSearchContainer : DataServiceContext
    {
        public BingSearchContainer(Uri serviceRoot) : base(serviceRoot)
        {
        }

        /// <summary>
        /// The Image operation; every argument that is not null becomes a query option, strings
        /// quoted as the service expects.
        /// </summary>
        public DataServiceQuery<ImageResult> Image(string Query, string Options, string Market, string Adult,
            double? Latitude, double? Longitude, string ImageFilters)
        {
            DataServiceQuery<ImageResult> query = CreateQuery<ImageResult>("Image");
            query = AddOption(query, "Query", Query);
            query = AddOption(query, "Options", Options);
            query = AddOption(query, "Market", Market);
            query = AddOption(query, "Adult", Adult);
            if (Latitude.HasValue) query = query.AddQueryOption("Latitude", Latitude.Value);
            if (Longitude.HasValue) query = query.AddQueryOption("Longitude", Longitude.Value);
            return AddOption(query, "ImageFilters", ImageFilters);
        }

        private static DataServiceQuery<ImageResult> AddOption(DataServiceQuery<ImageResult> query, string name, string value)
        {
            return value == null ? query : query.AddQueryOption(name, "'" + value.Replace("'", "''") + "'");
        }
    }

    public class ImageResult
    {
        public Guid ID { get; set; }
        public string Title { get; set; }
        public string MediaUrl { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
        public Thumbnail Thumbnail { get; set; }
    }

    public class Thumbnail
    {
        public string MediaUrl { get; set; }
        public int? Width { get; set; }
        public int? Height { get; set; }
    }
}
